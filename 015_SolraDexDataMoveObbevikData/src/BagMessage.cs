/*
 * Builds a data bag folder of XML exports for one send index and then packs that folder into a zip
 * or rar archive. The constructor counts the queued messages joined to Message_Index_R. It reads
 * Z_SendQueue when ht["Message"] is "WW" and Z_ReceiveQueue otherwise, and keeps only four system
 * ids that depend on the session's SYSTEM_ID. When there are more than 500 messages they are
 * written in pages of 500, and MessageSendIndex and MessageReceiveIndex exports follow. ZipBag and
 * RarBag later compress the folder path kept by the constructor, and ExistsMsgBag finds the rar
 * names that RarBag produces.
 */
using System;
using System.Linq;
using System.Collections;
using System.IO;
using System.Data;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.DataMoveObbevik.Data
{
    public class BagMessage
    {
        public BagMessage() { }
        /// <summary>
        /// Only the parameterized constructor sets this; with the parameterless one it stays empty,
        /// so ZipBag and RarBag need an instance built from a path.
        /// </summary>
        private string pathBag = "";

        /// <summary>
        /// 生成数据包文件
        /// </summary>
        /// <param name="ht">从调度平台传过来的参数集</param>
        /// <param name="tablename">message数据持久化需要用到的表名。包括message，messagelob，z_sendqueue，z_receivequeue，message_index_r</param>
        /// <param name="PathBag">生成数据包的路径</param>
        public BagMessage(Hashtable ht, string[] tablename, string PathBag)
        {
            // The folder is created first so every export below has somewhere to write; an
            // existing folder is reused as it is.
            pathBag = PathBag;
            DirectoryInfo di = new DirectoryInfo(pathBag);
            if (!di.Exists)
                di.Create();
            string fullfilecontainMessage = PathBag + "\\Message.xml";//messag文件的全路径

            string Message = "";
            string Message1 = "";
            DataTable dt = null;
            string sql = "";
            // Single quotes are doubled so the index stays inside the quoted SQL literals it is
            // spliced into below. ht must hold MessageSendIndex, Message and MessageReceiveIndex,
            // or ToString on the missing entry throws.
            string sendIndex = ht["MessageSendIndex"].ToString().Replace("'", "''");

            // The case-insensitive "WW" test picks the send queue and any other value reads the
            // receive queue; every query built below repeats the same test.
            if (ht["Message"].ToString().ToUpper() == "WW")
            {
                sql = @"select count(*) as cn from Z_SendQueue inner join Message_Index_R on Message_Index_R.msgid=Z_SendQueue.msgid and Message_Index_R.[index]='" + sendIndex + "' where (Z_SendQueue. systemid = {0} or Z_SendQueue.systemid = 2 or Z_SendQueue.systemid = 3  or Z_SendQueue. systemid = {1} )";
            }
            else
            {
                sql = @"select count(*) as cn from Z_ReceiveQueue inner join Message_Index_R on Message_Index_R.msgid=Z_ReceiveQueue.msgid and Message_Index_R.[index]='" + sendIndex + "' where (Z_ReceiveQueue. systemid = {0} or Z_ReceiveQueue. systemid = 2 or Z_ReceiveQueue.systemid = 3  or Z_ReceiveQueue.systemid = {1} )";
            }


            //判断是单位端的登录还是公安端的登录  1011标识登录的单位名   2000标识登录的公安号
            if (HttpContext.Current.Session["SYSTEM_ID"].ToString().Equals("1011"))
            {
                ///如果是单位端，就是1011.下一级提交的是5010
                sql = string.Format(sql, 1011, 5010);
            }
            else
            {
                //如果是公安号登录，公安2000.下级为2015
                sql = string.Format(sql, 2000, 2015);
            }

            // The count decides the layout: more than 500 rows are split across numbered files,
            // otherwise a single Message.xml holds them all. Exactly 500 rows still go to the
            // single file.
            dt = DataSource.ExecuteQuery(sql);
            if (int.Parse(dt.Rows[0]["cn"].ToString()) > 500)
            {
                int i = 0, yi = 0;
                // The page count is the row count divided by 500, rounded up: for 1201 rows, 1201
                // % 500 is 201, so yi is 1201 / 500 + 1 = 3.
                if (int.Parse(dt.Rows[0]["cn"].ToString()) % 500 == 0)
                    yi = int.Parse(dt.Rows[0]["cn"].ToString()) / 500;
                else
                    yi = int.Parse(dt.Rows[0]["cn"].ToString()) / 500 + 1;
                // j names the file and i picks the row range, and both rise by one per pass. Page
                // j covers rows j*500+1 to (j+1)*500, so the third page of 1201 rows asks for 1001
                // to 1500 and gets 1001 to 1201.
                for (int j = 0; j < yi; j++)
                {
                    Message1 = "Message" + j.ToString() + ".xml";
                    if (ht["Message"].ToString().ToUpper() == "WW")
                    {
                        // row_number over msgorder gives each message a 1-based position so the
                        // BETWEEN range can cut out one page; the Format call below fills the
                        // systemid placeholders.
                        sql = @"select  * from (select row_number() over(order by msgorder) as a,s.* from z_sendqueue s inner join Message_Index_R  r on  r.[index]='" + sendIndex + "' and r.msgid = s.msgid and (s.systemid = {0} or s.systemid = 2 or s.systemid = 3 or s.systemid = {1})) d where d.a between " + (i * 500 + 1) + "  and " + ((i + 1) * 500) + " ";
                    }
                    else
                    {
                        sql = @"select * from (select row_number() over(order by msgorder) as a,s.* from Z_ReceiveQueue s inner join Message_Index_R  r on  r.[index]='" + sendIndex + "' and r.msgid = s.msgid and (s.systemid = {0} or s.systemid = 2 or s.systemid = 3 or s.systemid = {1})) d where d.a between " + (i * 500 + 1) + "  and " + ((i + 1) * 500) + " ";
                    }

                    //判断是单位端的登录还是公安端的登录  1011标识登录的单位名   2000标识登录的公安号
                    if (HttpContext.Current.Session["SYSTEM_ID"].ToString().Equals("1011"))
                    {
                        ///如果是单位端，就是1011.下一级提交的是5010
                        sql = string.Format(sql, 1011, 5010);
                    }
                    else
                    {
                        //如果是公安号登录，公安2000.下级为2015
                        sql = string.Format(sql, 2000, 2015);
                    }

                    // Builds the comma-separated file list that is later stored as messagebagname:
                    // after three pages it reads Message0.xml,Message1.xml,Message2.xml.
                    Message = Message == "" ? "Message0.xml" : (Message + "," + Message1);

                    // The using block disposes each exporter as soon as its file is written,
                    // before the next page's query is built.
                    using (ExportObj exportObj = new ExportObj(PathBag, sql, Message1))
                    {
                        exportObj.WriteXmlFile();
                    }

                    ++i;
                }

            }
            else
            {
                if (ht["Message"].ToString().ToUpper() == "WW")
                {
                    // Without paging, the order comes from ORDER BY msgorder, which is the same
                    // ordering the paged query numbers by.
                    sql = @"select * from Z_SendQueue inner join Message_Index_R on Message_Index_R.msgid=Z_SendQueue.msgid and Message_Index_R.[index]='" + sendIndex
                        + "' where (Z_SendQueue. systemid = {0} or Z_SendQueue.systemid = 2 or Z_SendQueue.systemid = 3  or Z_SendQueue.systemid = {1})  order by msgorder asc ";
                }
                else
                {
                    sql = @"select * from Z_ReceiveQueue inner join Message_Index_R on Message_Index_R.msgid=Z_ReceiveQueue.msgid and Message_Index_R.[index]='" + sendIndex
                    + "' where (Z_ReceiveQueue. systemid = {0} or Z_ReceiveQueue.systemid = 2 or Z_ReceiveQueue.systemid = 3 or Z_ReceiveQueue.systemid = {1}) order by msgorder asc  ";
                }

                //判断是单位端的登录还是公安端的登录  1011标识登录的单位名   2000标识登录的公安号
                if (HttpContext.Current.Session["SYSTEM_ID"].ToString().Equals("1011"))
                {
                    ///如果是单位端，就是1011.下一级提交的是5010
                    sql = string.Format(sql, 1011, 5010);
                }
                else
                {
                    //如果是公安号登录，公安2000.下级为2015
                    sql = string.Format(sql, 2000, 2015);
                }

                using (ExportObj exportObj = new ExportObj(PathBag, sql, "Message.xml"))
                {
                    exportObj.WriteXmlFile();
                }
            }
            // Every MessageSendIndex row for this index gets an extra messagebagname column
            // carrying the page file list; in the single-file path that list is still empty.
            sql = "select  *,'" + Message + "'  as  messagebagname from MessageSendIndex where [index]='" + sendIndex + "'";

            using (ExportObj exportObj = new ExportObj(PathBag, sql, "MessageSendIndex.xml"))
            {
                exportObj.WriteXmlFile();
            }
            // ht["MessageReceiveIndex"] is used as the complete SQL text, not as an index value.
            sql = ht["MessageReceiveIndex"].ToString();
            using (ExportObj exportObj = new ExportObj(PathBag, sql, "MessageReceiveIndex.xml"))
            {
                exportObj.WriteXmlFile();
            }

        }
        /// <summary>
        /// 压缩数据包
        /// </summary>
        public string ZipBag()
        {
            // args[0] is the folder to compress and args[1] is the target file, in the order
            // ZipFileMain receives them.
            string[] args = new string[2];
            args[0] = this.pathBag;//数据包的名字
            DirectoryInfo d = new DirectoryInfo(pathBag);
            // The archive is placed beside the folder and named after it, so a folder C:\bags\abc
            // gives C:\bags\abc.zip.
            string aa = d.Parent.FullName + "\\" + d.Name + ".zip";
            args[1] = aa;
            CompressData cd = new CompressData();
            cd.ZipFileMain(args);
            FileInfo fi = new FileInfo(aa);
            // Only the bare file name is returned, for example abc.zip, not the full path.
            return (d.Name + ".zip");
        }
        /// <summary>
        /// 压缩数据包
        /// </summary>

        public string RarBag()
        {
            // The current tick count names a fresh sibling folder, so each call writes its rar
            // into a new directory instead of over an earlier archive.
            string pathFolder = DateTime.Now.Ticks.ToString();
            DirectoryInfo dx = new DirectoryInfo(pathBag);
            //生成新的目录
            Directory.CreateDirectory(dx.Parent.FullName + "\\" + pathFolder + "\\");
            // For folder C:\bags\abc and a tick value T, the archive path is C:\bags\T\abc.rar.
            string rarName = dx.Parent.FullName + "\\" + pathFolder + "\\" + dx.Name + ".rar";
            CompressData cd = new CompressData();
            cd.Decompress2RAR(rarName, pathBag, false);
            // The returned path is relative to the parent folder, in the same directory\file form
            // that ExistsMsgBag gives back through fullPath.
            return (pathFolder + "\\" + dx.Name + ".rar");
        }

        /// <summary>
        /// 判断数据包是否已经生成，如果生成，则将名称返回给调度平台
        /// </summary>
        /// <param name="path">要写入数据包的绝对路径</param>
        /// <param name="index">调度上报的批次号</param>
        /// <returns></returns>
        public bool ExistsMsgBag(string path, string index, ref string fullPath)
        {
            // When nothing matches, fullPath is left as the caller passed it and false is
            // returned.
            bool exists = false;
            //这个path就是整个数据包路径下的一个子路径了，因为用　　ticks时间的关系，所以可以这样做
            DirectoryInfo dri = new DirectoryInfo(path);

            // Only the immediate subfolders of path are searched, one level deep, which matches
            // the tick-named folders RarBag creates.
            foreach (DirectoryInfo dr in dri.GetDirectories())
            {
                FileInfo[] files = dr.GetFiles("*.rar");

                foreach (FileInfo file in files)
                {
                    // A substring match is enough, so an index that appears inside a longer file
                    // name also counts.
                    if (file.Name.Contains(index))
                    {
                        //fullpath是带路径数据包的名称
                        fullPath = dr.Name + "\\" + file.Name;
                        exists = true;
                        // break leaves only the file loop; the remaining folders are still
                        // scanned, and a later match overwrites fullPath.
                        break;
                    }
                }
            }

            return exists;
        }
    }

}
