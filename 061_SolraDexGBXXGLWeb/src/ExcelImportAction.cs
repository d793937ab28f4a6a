/*
 * Handles an Excel import request by reading the folder name, table code, sheet name, operation
 * type, column list and start row from the request and form. It keeps the file path inside the
 * DataImport folder under the application path, then passes control to one of two import routines
 * chosen by optype. Each routine checks the table name against a pattern and hands the work to
 * ExcelImport. On success it reads the imported table back into form.Ctx under "dtinfo". Any
 * failure stores a message under "err" and forwards to "fail".
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using Aspose.Cells;
using SolraDex.GBXXGL.Web.Controller;
using SolraDex.GBXXGL.Data.DataMoveObbevik;
using System.Data;


namespace SolraDex.GBXXGL.Web
{
    class ExcelImportAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {

            //文件夹路径
            string filename = request.Params["foldername"]==null?"":request.Params["foldername"];
            //表名
            string tablename = request.Params["tblcod"]==null?"":request.Params["tblcod"];
            //sheet名
            string sheetname =WebCommon.GetContextValue(form, request, "sheetname");
            //操作类型
            string optype =WebCommon.GetContextValue(form, request, "optype");
            //字段
            string columns =WebCommon.GetContextValue(form, request, "columns");
            //开始行
            string row = WebCommon.GetContextValue(form, request, "row");

            // Fixed base folder that every uploaded file name is resolved against; the import
            // routines see only base plus foldername.
            string excelurl = SolraDex.ezWeb.Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";

            string mess = "";

            // An empty row means start at 0; a non-numeric value makes int.Parse throw before any
            // path check or import runs.
            int startrow = row == "" ? 0 : int.Parse(row);                    // 开始行数
            bool blFlag = false;                //是否成功
            string backinfo = "success";

            // The containment check runs only when a name was given; an empty name skips it and
            // leaves excelurl empty for the import routines.
            if (filename != "")
            {
                bool inside;
                try
                {
                    // For example a foldername of "..\\x.xls" resolves to a path outside the base
                    // and is rejected; a path that GetFullPath cannot parse throws and is treated
                    // the same as outside.
                    inside = IsInsideFolder(excelurl, excelurl + filename);
                }
                catch (Exception)
                {
                    inside = false;
                }
                if (!inside)
                {
                    form.Ctx.Put("err", "导入Excel数据失败！");
                    return mapping.FindForward("fail");
                }
            }

            excelurl = filename == "" ? "" : excelurl + filename;

            // Only "opendatasource" and "oldb" start an import; any other optype leaves blFlag
            // false, so the request forwards to "fail" with mess still empty.
            if (optype == "opendatasource")
            {
                blFlag = this.ExcelImportOPDataSource(tablename, excelurl, sheetname, columns, form, ref mess);
            }
            else if (optype == "oldb")
            {
                blFlag = this.ExcelImportOLEDB(tablename, excelurl, sheetname, columns, startrow, form, ref mess);
            }

            backinfo = blFlag ? "success" : "fail";

            if (backinfo == "fail")
            {
                form.Ctx.Put("err",mess);
            }

            return mapping.FindForward(backinfo);

        }
        /// <summary>
        /// 将Excel导入到临时表(采用OpenDataSource方式)
        /// </summary>
        /// <param name="table"></param>
        /// <param name="excelurl"></param>
        /// <param name="sheetname"></param>
        /// <param name="columns"></param>
        /// <param name="form"></param>
        private bool ExcelImportOPDataSource(string table, string excelurl, string sheetname, string columns, ActionForm form,ref string mess)
        {
            // Starts as the success text; ExcelImport can replace it through the ref parameter
            // when it reports failure.
            mess = "导入Excel数据成功!";
            bool blFlag = false;                //是否成功
            try
            {
                // The table name is concatenated into the select below, so it must match the
                // pattern before any import or query runs.
                if (!IsSafeTableName(table))
                {
                    mess = "导入Excel数据失败！";
                    return false;
                }
                ExcelImport exImport = new ExcelImport();
                bool flag = false;
                flag = exImport.ImportTableFromExcelOPDataSource(table, excelurl, sheetname, columns, ref mess);
                // Date-like columns are cut with left(Fn, charindex(' ', Fn, 0)), which keeps the
                // text up to and including the first space, so "2010-01-01 00:00:00" becomes
                // "2010-01-01 ". A value with no space gives charindex 0 and therefore an empty
                // string.
                if (flag)
                {
                    //获取刚导入的临时表的数据，导出到页面显示
                    string strSql = "select importid, F1,F2,F3,F4,F5,F6,left(F7,charindex(' ',F7,0)) as F7,F8,left(F9,charindex(' ',F9,0)) as F9,F10,F11,left(F12,charindex(' ',F12,0)) as F12,left(F13,charindex(' ',F13,0)) as F13,F14,F15,left(F16,charindex(' ',F16,0)) as F16,left(F17,charindex(' ',F17,0)) as F17,left(F18,charindex(' ',F18,0)) as F18,left(F20,charindex(' ',F20,0)) as F20,F21,left(F23,charindex(' ',F23,0)) as F23,left(F24,charindex(' ',F24,0)) as F24,F25,F26,left(F27,charindex(' ',F27,0)) as F27,left(F29,charindex(' ',F29,0)) as F29,F30,left(F31,charindex(' ',F31,0)) as F31,left(F32,charindex(' ',F32,0)) as F32,left(F33,charindex(' ',F33,0)) as F33 from " + table;
                    DataTable dt = DataSource.ExecuteQuery(strSql);
                    blFlag = true;                //是否成功
                    form.Ctx.Put("dtinfo", dt);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the import or from the read-back query both end here, so the
                // page sees only the generic failure text and blFlag stays false.
                mess = "导入Excel数据失败！";
            }
            return blFlag;
        }

        /// <summary>
        /// 将Excel导入到临时表(采用OLEDB方式)
        /// </summary>
        /// <param name="table"></param>
        /// <param name="excelurl"></param>
        /// <param name="sheetname"></param>
        /// <param name="columns"></param>
        /// <param name="startrow">开始行</param>
        /// <param name="form"></param>
        private bool ExcelImportOLEDB(string table, string excelurl, string sheetname, string columns, int startrow, ActionForm form, ref string mess)
        {
            // Same flow as the OpenDataSource routine, except that startrow is passed through to
            // ExcelImport.
            mess = "导入Excel数据成功!";
            bool blFlag = false;                //是否成功
            try
            {
                if (!IsSafeTableName(table))
                {
                    mess = "导入Excel数据失败！";
                    return false;
                }
                ExcelImport exImport = new ExcelImport();
                bool flag = false;
                flag = exImport.ImportTableFromExcelOLEDB(table, excelurl, sheetname, columns, startrow, ref mess);
                if (flag)
                {
                    //获取刚导入的临时表的数据，导出到页面显示
                    string strSql = "select importid, F1,F2,F3,F4,F5,F6,left(F7,charindex(' ',F7,0)) as F7,F8,left(F9,charindex(' ',F9,0)) as F9,F10,F11,left(F12,charindex(' ',F12,0)) as F12,left(F13,charindex(' ',F13,0)) as F13,F14,F15,left(F16,charindex(' ',F16,0)) as F16,left(F17,charindex(' ',F17,0)) as F17,left(F18,charindex(' ',F18,0)) as F18,left(F20,charindex(' ',F20,0)) as F20,F21,left(F23,charindex(' ',F23,0)) as F23,left(F24,charindex(' ',F24,0)) as F24,F25,F26,left(F27,charindex(' ',F27,0)) as F27,left(F29,charindex(' ',F29,0)) as F29,F30,left(F31,charindex(' ',F31,0)) as F31,left(F32,charindex(' ',F32,0)) as F32,left(F33,charindex(' ',F33,0)) as F33 from " + table;
                    DataTable dt = DataSource.ExecuteQuery(strSql);
                    blFlag = true;                //是否成功
                    form.Ctx.Put("dtinfo", dt);
                }
            }
            catch (Exception ex)
            {
                mess = "导入Excel数据失败！";
            }
            return blFlag;
        }

        /// <summary>
        /// 表名只允许字母、数字、下划线、点和#
        /// </summary>
        /// <param name="table"></param>
        private static bool IsSafeTableName(string table)
        {
            // \w covers letters, digits and underscore, so "#tmp_import" or "dbo.T1" pass while
            // "t;x" or "a b" fail; null or an empty string also fails because + needs at least one
            // character.
            return table != null && Regex.IsMatch(table, @"^[\w#.]+$");
        }

        /// <summary>
        /// 判断路径是否位于指定文件夹内
        /// </summary>
        /// <param name="baseDir"></param>
        /// <param name="path"></param>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir);
            // Without the trailing separator, a sibling such as "DataImportX\\f.xls" would still
            // start with the base text "...\\DataImport" and pass the prefix test.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // Both sides are full, normalized paths, so ".." segments are already resolved; the
            // comparison ignores case.
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
