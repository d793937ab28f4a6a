/*
 * Hands out one manager per module and function pair, each tied to the folder
 * attachment\module\function under the application path, which its constructor creates.
 * NewAttachment fills in an Attchment's generated name and paths without writing anything; the
 * caller then calls Save. The static session helpers keep a per-user list of Attchment objects
 * under one fixed session key, independent of any manager instance.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SolraDex.ezWeb;
using System.IO;

namespace SolraDex.ezWeb
{
    /// <summary>
    /// 附件管理
    /// </summary>
    public class AttchmentManager
    {
        const string attachmentKey = "ezweb_attachment_in_session";
        static Dictionary<string, AttchmentManager> DicName2Obj = new Dictionary<string, AttchmentManager>();
        string moduleName;  //用户模块名称
        string functionName;  //用户模块子功能名称

        public static AttchmentManager GetInstance(string moduleName,string functionName)
        {
            // The key is a plain concatenation, so ("ab","c") and ("a","bc") share one cached
            // manager.
            string key = moduleName + functionName;
            lock (DicName2Obj)
            {
                if (DicName2Obj.ContainsKey(key))
                {
                    return DicName2Obj[key];
                }
                else
                {
                    // The constructor registers the new manager in DicName2Obj itself, and it runs
                    // inside the lock, so two threads cannot both create one for the same key.
                    AttchmentManager mgr = new AttchmentManager(moduleName, functionName);
                    return mgr;
                }
            }
        }
        //附件保存位置
        string attachmentFolderName="attachment";

        private AttchmentManager(string moduleName, string functionName)
        {

            this.moduleName = moduleName;
            this.functionName = functionName;

            DicName2Obj[this.moduleName + this.functionName] = this;

            string path = Path.Combine(SolraDex.ezWeb.Framework.AppPath, attachmentFolderName, this.moduleName, this.functionName);
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch
            {
                // Failures creating the folder are ignored here; they surface later when
                // Attchment.Save creates the folder again or writes the file.
                ;
            }
        }

        /// <summary>
        /// 产生一个新的附件
        /// </summary>
        /// <returns></returns>
        public Attchment NewAttachment(AttachmentNameStyle style)
        {
            return NewAttachment(style, "");
        }

        public Attchment NewAttachment(AttachmentNameStyle style, string fileName)
        {
            // Path.GetExtension keeps the dot, e.g. "report.pdf" gives ".pdf" and "" gives "", so
            // the generated name keeps the uploaded file's type.
            string extensionName = Path.GetExtension(fileName);

            Attchment attachment = new Attchment();

            attachment.NameOfSourceFile = fileName;

            attachment.Name = GenAttachmentName(style, extensionName);

            attachment.PathOfRelative = Path.Combine(new string[] { attachmentFolderName, moduleName, functionName, attachment.Name });

            // For style GUID and "a.pdf" under module crm, function doc, Path is
            // AppPath\attachment\crm\doc\<guid>.pdf and PathOfRelative is the same without
            // AppPath.
            attachment.Path = Path.Combine(new string[] { SolraDex.ezWeb.Framework.AppPath, attachmentFolderName, moduleName, functionName, attachment.Name });

            return attachment;
            
        }

        /// <summary>
        /// 产生一个新的附件路径名称【方便用户保存为自己的格式】
        /// </summary>
        /// <returns></returns>
        public string GenAttachmentName(AttachmentNameStyle style)
        {
            return GenAttachmentName(style, "");
        }

        /// <summary>
        /// 产生一个新的附件路径名称【方便用户保存为自己的格式】
        /// </summary>
        /// <returns></returns>
        public string GenAttachmentName(AttachmentNameStyle style, string extensionName)
        {
            string attachmentName = "";
            if (style == AttachmentNameStyle.GUID)
            {
                attachmentName = System.Guid.NewGuid().ToString();
            }
            if (style == AttachmentNameStyle.YYYYMMDDhhmmssRRRR)
            {
                int[] randNumber = new int[4];
                // Seeding from a new GUID's hash gives separate Random instances created in the
                // same instant different sequences.
                System.Random rand = new System.Random(System.Guid.NewGuid().GetHashCode());
                for (int i = 0; i < randNumber.Length; i++)
                {
                    // Next(0, 9) excludes the upper bound, so each digit is 0 to 8.
                    randNumber[i] = rand.Next(0, 9);
                }

                // The name is a 14-digit timestamp with hh as the hour on a 12-hour clock,
                // followed by the four digits, e.g. digits 3,0,8,1 append "3081".
                attachmentName = DateTime.Now.ToString("yyyyMMddhhmmss") + string.Join("", randNumber);
            }

            // Any other style leaves the name empty, so only the extension, e.g. ".pdf", is
            // returned.
            attachmentName = attachmentName + extensionName;

            return attachmentName;
        }
        /// <summary>
        /// 读取Session中的附件列表
        /// </summary>
        /// <returns></returns>
        public static List<Attchment> GetAttachments()
        {
            List<Attchment> list = new List<Attchment>();
            // With nothing stored, a new empty list is returned but not put into the session; call
            // SetAttachments to keep it. A stored value of another type comes back as null through
            // the as cast.
            if (HttpContext.Current.Session[attachmentKey] == null)

                list = new List<Attchment>();

            else
            {
                if (HttpContext.Current.Session[attachmentKey] != null)
                {
                    list = HttpContext.Current.Session[attachmentKey] as List<Attchment>;
                }
            }
            return list;
        }

        /// <summary>
        /// 设置session中的附件列表
        /// </summary>
        /// <param name="list"></param>
        public static void SetAttachments(List<Attchment> list)
        {
            HttpContext.Current.Session[attachmentKey] = list;
        }

        /// <summary>
        /// 清除Session中的附件列表
        /// </summary>
        public static void Clear()
        {
            HttpContext.Current.Session[attachmentKey] = null;
        }

    }
}
