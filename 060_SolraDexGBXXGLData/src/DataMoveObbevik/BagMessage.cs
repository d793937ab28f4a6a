/*
 * Builds a message bag, which is a directory of XML files exported from the database, and then
 * packs it into a zip or rar archive. The constructor writes the message rows, then
 * MessageSendIndex.xml and MessageReceiveIndex.xml. Up to 500 rows go into one Message.xml written
 * by ExportObj; above that they go into Message0.xml, Message1.xml and so on. ZipBag and RarBag
 * read the pathBag field, which only the Hashtable constructor sets, so they need an instance
 * built that way. ExistsMsgBag works only on its own arguments and finds a rar produced earlier by
 * RarBag.
 */
using System;
using SolraDex.ezWeb;
using System.Collections;
using System.IO;
using System.Data;
using SolraDex.DXA.Adapter.JalviRex;

namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    /// <summary>
    /// 消息包创建
    /// </summary>
    public class BagMessage
    {
        #region 属性和字段
        /// <summary>
        /// Bag directory shared by ZipBag and RarBag; it stays empty when the parameterless
        /// constructor is used.
        /// </summary>
        private string pathBag = "";
       
        #endregion

        /// <summary>
        /// Leaves pathBag empty; only the Hashtable constructor prepares a bag.
        /// </summary>
        public BagMessage()
        { }

        /// <summary>
        /// 消息包创建
        /// </summary>
        /// <param name="ht">消息Hashtable</param>
        /// <param name="tablename">消息相应的表</param>
        /// <param name="PathBag">消息包完整路径，包名称和EXT相同</param>
        public BagMessage(Hashtable ht, string [] tablename, string PathBag)
        {
            pathBag = PathBag;
            // PathBag serves both as the directory and as a prefix joined directly to file names
            // ("Message.xml" is appended with no separator), so it is expected to end with a path
            // separator.
            DirectoryInfo di = new DirectoryInfo(pathBag);
            if (!di.Exists)
                di.Create();
            
            
            ExportObj eobj ;
                 
            string FullName = PathBag + "Message.xml";
            string FullPath="";
            string SubPath="";
            string strSQL="";

            DataTable dt =null;
            // A "Message" value of "WW" in any case selects Z_SendQueue; any other value selects
            // Z_ReceiveQueue. A missing "Message" or "MessageSendIndex" key yields null, and
            // ToString on it throws NullReferenceException.
            if (ht["Message"].ToString().ToUpper() == "WW")
            {
                // Counts the queue rows linked through Message_Index_R to the requested index and
                // limited to the fixed systemid set. Single quotes in the index are doubled so the
                // value stays inside the SQL literal.
                strSQL="select count(*) as cn from Z_SendQueue inner join Message_Index_R on Message_Index_R.msgid=Z_SendQueue.msgid and Message_Index_R.[index]='"+ht["MessageSendIndex"].ToString().Replace("'", "''")+"' where (Z_SendQueue. systemid = 1011 or Z_SendQueue.systemid = 2 or Z_SendQueue.systemid = 3  or Z_SendQueue. systemid = 5010 )";
                dt = DataSource.ExecuteQuery(strSQL);
            }
            else
            {
                strSQL = "select count(*) as cn from Z_ReceiveQueue inner join Message_Index_R on Message_Index_R.msgid=Z_ReceiveQueue.msgid and Message_Index_R.[index]='" + ht["MessageSendIndex"].ToString().Replace("'", "''") + "' where (Z_ReceiveQueue. systemid = 1011 or Z_ReceiveQueue. systemid = 2 or Z_ReceiveQueue.systemid = 3  or Z_ReceiveQueue.systemid = 5010 )";
                dt = DataSource.ExecuteQuery(strSQL);
            }
            //如果历史消息文件条数大于500
            if (int.Parse(dt.Rows[0]["cn"].ToString()) > 500)
            {
                int FileCount=0;
                // FileCount is the ceiling of count/500. For example, 1200 rows gives 2 remainder
                // 200, so 3 files, while exactly 1000 rows gives 2.
                if (int.Parse(dt.Rows[0]["cn"].ToString())%500==0)
                    FileCount=int.Parse(dt.Rows[0]["cn"].ToString())/500;
                else
                    FileCount=int.Parse(dt.Rows[0]["cn"].ToString()) / 500+1;
                // Each pass numbers the rows by msgorder with row_number and takes the window
                // i*500+1 to (i+1)*500. With 1200 rows the files hold rows 1–500, 501–1000 and
                // 1001–1200.
                for (int i = 0; i < FileCount; i++)
                {
                    SubPath = "Message" + i + ".xml";
                    if (ht["Message"].ToString().ToUpper() == "WW")
                    {
                        strSQL = "select * from (select row_number() over(order by msgorder) as a,s.* from z_sendqueue s inner join Message_Index_R  r on  r.[index]='" + ht["MessageSendIndex"].ToString().Replace("'", "''") + "' and r.msgid = s.msgid where (s.systemid = 1011 or s.systemid = 2 or s.systemid =3 or s.systemid = 5010)) d where d.a between " + (i*500+1) + "  and " + (i+1) * 500;
                    }
                    else
                    {
                        strSQL = "select * from (select row_number() over(order by msgorder) as a,s.* from Z_ReceiveQueue s inner join Message_Index_R  r on  r.[index]='" + ht["MessageSendIndex"].ToString().Replace("'", "''") + "' and r.msgid = s.msgid where (s.systemid = 1011 or s.systemid = 2 or s.systemid =3 or s.systemid = 5010)) d where d.a between " + (i * 500 + 1) + "  and " + (i + 1) * 500 + " ";
                    }
                    dt = DataSource.ExecuteQuery(strSQL);
                    // FullPath builds the comma-separated file list later stored in
                    // messagebagname. The first pass always writes "Message0.xml", giving for
                    // example "Message0.xml,Message1.xml,Message2.xml"; in the single-file branch
                    // it stays empty.
                    FullPath = FullPath == "" ? "Message0.xml" : FullPath + "," + SubPath;
                    // The table is named after its file, so the XML written with its schema
                    // carries that name.
                    dt.TableName = SubPath;
                    FullName = PathBag + SubPath;
                    dt.WriteXml(FullName, XmlWriteMode.WriteSchema);
                }

            }
            else
            {
                // With 500 rows or fewer, the whole set ordered by msgorder goes into one
                // Message.xml. ExportObj writes it on its own connection from the DBConStr
                // setting, not through DataSource.
                if (ht["Message"].ToString().ToUpper() == "WW")
                {
                    strSQL = "select * from Z_SendQueue inner join Message_Index_R on Message_Index_R.msgid=Z_SendQueue.msgid and Message_Index_R.[index]='" + ht["MessageSendIndex"].ToString().Replace("'", "''") + "' where (Z_SendQueue. systemid = 1011 or Z_SendQueue.systemid = 2 or Z_SendQueue.systemid = 3  or Z_SendQueue.systemid = 5010)  order by msgorder asc ";
                }
                else
                {
                    strSQL = "select * from Z_ReceiveQueue inner join Message_Index_R on Message_Index_R.msgid=Z_ReceiveQueue.msgid and Message_Index_R.[index]='" + ht["MessageSendIndex"].ToString().Replace("'", "''") + "' where (Z_ReceiveQueue. systemid = 1011 or Z_ReceiveQueue.systemid = 2 or Z_ReceiveQueue.systemid = 3 or Z_ReceiveQueue.systemid = 5010) order by msgorder asc  ";
                }
            // The using block releases ExportObj's connection and table even when WriteXmlFile
            // throws.
            using (eobj = new ExportObj(PathBag, strSQL, "Message.xml"))
                 {
                    eobj.WriteXmlFile();
                 }
            }
            
            FullName = PathBag + "MessageSendIndex.xml";
            // The index row is exported with an extra messagebagname column holding FullPath, so
            // whoever reads the bag learns which split Message files exist.
            dt = DataSource.ExecuteQuery(" select  *,'" + FullPath + "'  as  messagebagname from MessageSendIndex where [index]='" + ht["MessageSendIndex"].ToString().Replace("'", "''") + "'");
            dt.TableName = "MessageSendIndex.xml";
            dt.WriteXml(FullName, XmlWriteMode.WriteSchema);
           
            FullName = PathBag + "MessageReceiveIndex.xml";
            // ht["MessageReceiveIndex"] holds a complete SQL statement from the caller and is
            // executed as given; its result becomes MessageReceiveIndex.xml.
            dt = DataSource.ExecuteQuery(ht["MessageReceiveIndex"].ToString());
            dt.TableName = "MessageReceiveIndex.xml";
            dt.WriteXml(FullName, XmlWriteMode.WriteSchema);
        }

        #region 消息包的压缩、解压
        /// <summary>
        /// zip格式打开压缩消息包
        /// </summary>
        public string ZipBag()
        {
            // ZipFileMain expects exactly two elements: the source directory, then the target zip
            // path.
            string[] str1 = new string[2];
            str1[0] = pathBag;
           
            DirectoryInfo di1 = new DirectoryInfo(pathBag);
            // The archive is placed beside the bag directory and named after it, so a bag at
            // C:\bags\B1\ becomes C:\bags\B1.zip.
            string file = di1.Parent.FullName +"\\"+ di1.Name + ".zip";
             
           
            str1[1] = file;
            CompressData cd1 = new CompressData();
            cd1.ZipFileMain(str1);
            FileInfo fi1 = new FileInfo(file);
            // Only the file name is returned; the caller combines it with the bag's parent
            // directory.
            return di1.Name + ".zip";
        }

        /// <summary>
        /// rar格式打开压缩消息包
        /// </summary>
        public string RarBag()
        {
            // The current Ticks value names a new folder under the bag's parent, so each call
            // writes its archive to a separate place such as parent\<ticks>\B1.rar.
            string sdt = DateTime.Now.Ticks.ToString();
            DirectoryInfo di1 = new DirectoryInfo(pathBag);
            Directory.CreateDirectory(di1.Parent.FullName + "\\" + sdt + "\\");
            string file = di1.Parent.FullName + "\\" + sdt + "\\" + di1.Name + ".rar";
            CompressData cd1 = new CompressData();
            // Puts the bag's *.xml files into the new archive; false keeps the archive once it has
            // been written.
            cd1.Decompress2RAR(file, pathBag, false);

            // The returned path is relative to the bag's parent, in the same "<ticks>\name.rar"
            // form that ExistsMsgBag reports.
            return sdt+"\\"+di1.Name + ".rar";
        }

        /// <summary>
        /// 判断消息文件包是否存在
        /// </summary>
        /// <param name="path">消息包的父目录</param>
        /// <param name="index">消息包中的索引</param>
        /// <param name="fullPath">消息包的路径</param>
        public bool ExistsMsgBag(string path, string index, ref string fullPath)
        {
            bool flag = false;
            DirectoryInfo di = new DirectoryInfo(path);
            // Only the immediate subfolders of path are searched, which matches RarBag's
            // one-folder-per-archive layout. Any rar whose name contains index as a substring
            // counts as a match.
            foreach (DirectoryInfo p in di.GetDirectories())
            {
                foreach (FileInfo fi in p.GetFiles("*.rar"))
                {
                    if (fi.Name.Contains(index))
                    {
                        // break leaves only the file loop, so the folder loop goes on and fullPath
                        // ends up holding the last match found.
                        fullPath = p.Name + "\\" + fi.Name;
                        flag = true;
                        break;
                    }
                }
            }
            
            return flag;
        }
        #endregion
    }
}
