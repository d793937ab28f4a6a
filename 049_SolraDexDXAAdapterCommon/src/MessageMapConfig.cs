/*
 * Fills two static lookup tables, but only on the first init call. The constructor reads
 * z_MsgUpdateMapInfo into MessageMapconfig, keyed by msgtype. It then loads each DLL in the given
 * folder. For each type that implements IBIZDataUpdater and whose full name matches an entry's
 * assembly info, it stores a new instance in MessageObjMapping under that msgtype. init has to run
 * before GetUpdater, which only reads the second table.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Utility;

namespace SolraDex.DXA.Adapter.Common
{
     /// <summary>
    /// 消息与系统之间关系的配置
    /// </summary>
    public class MessageMapConfig
    {
        /// <summary>
        /// Set by the first init call so that later calls do not rebuild the tables.
        /// </summary>
        private static MessageMapConfig instance;

        private string sql = "select msgtype,dealtype,assemblyinfo,methodname from z_MsgUpdateMapInfo ";

     

        private static string classFullName = "SolraDex.DXA.Adapter.Common.MessageMapConfig.";

        /// <summary>
        /// Keys are msgtype values. The value is methodname for deal type 2 rows and assemblyinfo
        /// for deal type 3 rows; rows with other deal types are not added.
        /// </summary>
        public static Hashtable MessageMapconfig = new Hashtable();

        private static Hashtable MessageObjMapping = new Hashtable();

        protected MessageMapConfig(string filePath)
        {
            try
            {
                DataSet ds=null;
                try
                {
                     // A failed query is logged and leaves ds null, so the DLL scan runs against
                     // an empty map and creates no updaters.
                     ds = Utility.DataSource.ExecuteDataset(sql);
                }
                catch (Exception ea)
                {
                    Agent.LOGManager.LogManager.logger.Error(classFullName+"MessageMapConfig"+sql + ea.Message);
                }
                if (ds != null)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (dr["dealtype"] + "" == "2")
                        {
                            // Hashtable.Add throws on a msgtype that is already present. The outer
                            // catch then ends the constructor, skipping the remaining rows and the
                            // whole DLL scan.
                            MessageMapconfig.Add(dr["msgtype"] + "", dr["methodname"] + "");
                        }
                        if (dr["dealtype"] + "" == "3")
                        {
                            MessageMapconfig.Add(dr["msgtype"] + "", dr["assemblyinfo"] + "");
                        }
                    }
                }
                DirectoryInfo TheFolder = new DirectoryInfo(filePath);
                foreach (FileInfo NextFile in TheFolder.GetFiles("*.dll"))
                {
                    Agent.LOGManager.LogManager.logger.Error(classFullName +"扫描到dll名：" + NextFile.FullName);
                    // If LoadFrom or GetTypes throws for one dll, that dll is logged and skipped,
                    // and the scan goes on with the next one.
                    Type[] types;
                    try
                    {
                        Assembly asm = Assembly.LoadFrom(NextFile.FullName );
                        types = asm.GetTypes();
                    }
                    catch (Exception el)
                    {
                        Agent.LOGManager.LogManager.logger.Error(classFullName + "MessageMapConfig" + NextFile.FullName + el.Message);
                        continue;
                    }

                    foreach (Type type in types)
                    {

                        if (type.GetInterface("SolraDex.DXA.Adapter.Common.IBIZDataUpdater", true)!=null)
                        {
                            foreach (DictionaryEntry d in MessageMapconfig)
                            {
                                // Only values containing a comma count as assembly info. Their
                                // second comma-separated part is compared with the type's full
                                // name, ignoring case and without trimming. Example:
                                // "Lib,Ns.Updater" matches Ns.Updater, but "Lib, Ns.Updater" does
                                // not, because of the space.
                                if (d.Value.ToString().Contains(","))
                                {
                                    string[] key_asm = d.Value.ToString().Split(',');
                                    if (type.FullName.ToLower() == key_asm[1].ToLower())
                                    {
                                        // The instance is created before the key check, so a later
                                        // duplicate match is created and then dropped. An
                                        // exception from the type's constructor reaches the outer
                                        // catch and stops the scan.
                                        IBIZDataUpdater o = (IBIZDataUpdater)Activator.CreateInstance(type);
                                        Agent.LOGManager.LogManager.logger.Error(classFullName +"创建了程序集：" + NextFile.FullName);
                                        if(!(MessageObjMapping.ContainsKey(d.Key)))
                                        {
                                             MessageObjMapping.Add(d.Key, o);
                                             Agent.LOGManager.LogManager.logger.Error(classFullName + "加入了哈希表：" + NextFile.FullName);
                                        }
                                        
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ea)
            {
                Agent.LOGManager.LogManager.logger.Error(classFullName + "MessageMapConfig" + ea.Message);

            }
        }

        /// <summary>
        /// Returns true even when the constructor logged an error and left the tables partly or
        /// wholly empty.
        /// </summary>
        public static bool init(string filePath)
        {
            if (instance == null)
            {
                instance = new MessageMapConfig(filePath);
            }
            return true;
        }



        /// <summary>
        /// Returns null for a msgtype with no created updater, because the Hashtable indexer yields
        /// null and the cast keeps it.
        /// </summary>
        public static IBIZDataUpdater GetUpdater(string EventType)
        {

            return (IBIZDataUpdater)MessageObjMapping[EventType];

        }


    }
}
