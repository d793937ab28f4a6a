/*
 * Serves a tree of reference material stored in IPAD_Material, plus image attachments kept in
 * folders on disk. Execute reads the "forward" value, runs the one lookup that value names and
 * puts its result into the form context under a short key. It then forwards to the mapping of the
 * same name. Top-level rows are those carrying the fixed ParentID constant; second-level rows hang
 * under them, and InpFrq sets the display order everywhere. GetFuJian turns one attachment folder
 * into HTML img tags, after IsInsideFolder has confirmed the folder resolves under the configured
 * base path.
 */
using System;
using System.Linq;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Controller;
using System.Data;
using System.Web;
using System.IO;
using SolraDex.GBXXGL.Web.Controller;

namespace SolraDex.GBXXGL.Web
{
    public class ZuGongZiLiao : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// An unrecognised forward value puts nothing into the context but is still used to look up
        /// the forward.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string forward = WebCommon.GetContextValue(form, request, "forward");
            switch (forward)
            {
                case "success":
                    form.Ctx.Put("mdt", Get_Muen());
                    break;
                case "prent":
                    form.Ctx.Put("pdt", GetParentTitle());
                    break;
                case "find":
                    string pid = WebCommon.GetContextValue(form, request, "pid");
                    form.Ctx.Put("fdt", GetFindTile(pid));
                    break;
                case "loadcontent":
                    string id = WebCommon.GetContextValue(form, request, "cid");
                    form.Ctx.Put("cdt", GetContent(id));
                    break;
                case "search":
                    // Search text and folder names arrive URL-encoded and are decoded before use.
                    string serch = HttpUtility.UrlDecode(WebCommon.GetContextValue(form, request, "txt"));
                    form.Ctx.Put("sdt", GetLikeSearch(serch));
                    break;
                case "fujian":
                    string fj = HttpUtility.UrlDecode(WebCommon.GetContextValue(form, request, "txt"));
                    form.Ctx.Put("fujian", GetFuJian(fj));
                    break;
            }
            return mapping.FindForward(forward);
        }
        /// <summary>
        /// 获取一级父节点的信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetParentTitle()
        {
            string sql = "select ID,title from ipad_material where parentid='00000000-0000-0000-0000-000000000000' order by inpfrq asc";
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// 获取指定父节点下的所有二级子节点的信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetFindTile(string prentid)
        {
            // A null parent id is queried as '', which matches no row that has a parent.
            string sql = "select id,title from ipad_material where parentid='" + (prentid ?? "").Replace("'", "''") + "' order by inpfrq asc";
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// 获取所有节点的目录菜单
        /// </summary>
        /// <returns></returns>
        public DataTable Get_Muen()
        {
            string sql = "select ID,ParentID,Title from IPAD_Material order by InpFrq asc";
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// 获取详细的内容信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetContent(string id)
        {
            string sql = "";
            // Only the empty string takes this branch; a null id goes to the else branch and is
            // looked up as id ''.
            if (id == "")
            {
                // With no id, returns every column of the first child, by InpFrq, of the first
                // top-level row. The else branch returns only four columns.
                sql = "SELECT TOP 1 * FROM dbo.IPAD_Material where ParentID =(SELECT TOP 1 ID FROM dbo.IPAD_Material where ParentID ='00000000-0000-0000-0000-000000000000' order by InpFrq ASC) order by InpFrq ASC";
            }
            else
            {
                sql = "select title,content,attachment,attachmentpath from ipad_material where id='" + (id ?? "").Replace("'", "''") + "'";
            }
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// 根据搜索的字符获取详细的信息列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetLikeSearch(string txt)
        {
            txt = (txt ?? "").Replace("'", "''");
            // Top-level rows are filtered out first, so only their children can match either Title
            // or Content.
            string sql = "select ID,Title,Content,Attachment,AttachmentPath,InpFrq from  (select ID,Title,Content,Attachment,AttachmentPath,InpFrq from IPAD_Material where ParentID <>'00000000-0000-0000-0000-000000000000') as zgzl where Title like '%" + txt + "%' or Content like '%" + txt + "%' order by InpFrq asc";
            DataTable dt = DataSource.ExecuteQuery(sql);
            return dt;
        }
        /// <summary>
        /// 获取附件的信息列表
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public string GetFuJian(string txt)
        {
            string re = "";
            string absolutePath = "";
            try
            {
                // 获取附件的物理地址
                string path = "select cvalue from s_Constant where cname='ZuGongZiLiaoPath'";
                // The configured value is appended without a separator, so it must carry its own
                // trailing separator for the folder name to join correctly.
                string basePath = HttpContext.Current.Server.MapPath("~/") + DataSource.ExecuteScalar(path).ToString();
                absolutePath = basePath + txt;
                // A folder name such as "..\x" that resolves outside the base is answered with the
                // same message as a missing folder.
                if (!IsInsideFolder(basePath, absolutePath))
                {
                    return "文件不存在！";
                }

                DirectoryInfo dir = new DirectoryInfo(absolutePath);
                // GetFiles does not promise any order, so which file is treated as the first is
                // not fixed.
                FileInfo[] fils = dir.GetFiles("*.*");   // 获取附件夹下面所有的文件
                for (int i = 0; i < fils.Length; i++)
                {
                    // 只第一个文件展开
                    if (i == 0)
                    {
                        // Only the first image gets a real src; the rest carry the URL only in
                        // data-src, leaving the page to load them. The URL prefix is fixed text,
                        // not the configured path.
                        re += "<img id=\"fujian_" + i.ToString() + "\" src=\"/ZuGongZiLiaoPath/组工资料/" + txt + "/" + fils[i].Name + "\" data-src=\"/ZuGongZiLiaoPath/组工资料/" + txt + "/" + fils[i].Name + "\" class=\"w100\"/>";
                    }
                    else
                    {
                        re += "<img id=\"fujian_" + i.ToString() + "\" src=\"\" data-src=\"/ZuGongZiLiaoPath/组工资料/" + txt + "/" + fils[i].Name + "\" class=\"w100\"/>";
                    }
                }
            }
            catch (Exception)
            {
                // A missing constant row, a missing folder or any other failure all produce the
                // same message; an empty folder returns "".
                return "文件不存在！";
            }


            return re;
        }

        private static bool IsInsideFolder(string basePath, string fullPath)
        {
            // Both paths are normalised and given exactly one trailing separator, so "docs" and
            // "docs\" compare equal while a sibling "docs2" does not match "docs\".
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(fullPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The comparison ignores case, and a target equal to the base itself counts as inside.
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
