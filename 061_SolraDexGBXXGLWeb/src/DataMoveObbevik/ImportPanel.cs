/*
 * Imports and checks one unpacked package folder chosen by foldername, then reports through alert:
 * empty on success, the error text otherwise. It resolves the folder under the WW or BN ImportBag
 * path and loads the two index files plus either the listed bag files or Message.xml. It then runs
 * MessageReceiveIndex.ImportBag and asks Checkbag whether the package passed. foldername goes back
 * into the context only when every step succeeds, and every outcome forwards to success.
 */
using System;
using System.Web;
using System.Data;
using System.Collections;
using System.IO;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;

using SolraDex.GBXXGL.Data.DataMoveObbevik;

namespace SolraDex.GBXXGL.Web.DataMoveObbevik
{
    class ImportPanel : SolraDex.ezWeb.Controller.Action
    {
        private string MessageFile = "Message.xml";
        private string MessageReceiveIndexFile = "MessageReceiveIndex.xml";
        private string MessageSendIndexFile = "MessageSendIndex.xml";

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string SystemType = WebCommon.GetContextValue(form, request, "systemtype");
            string Foldername = WebCommon.GetContextValue(form, request, "foldername");

            if (SystemType.Trim().Length == 0)
            {
                SystemType = "WW";
            }
            if (Foldername.Trim().Length > 0)
            {
                string path = "";
                string baseFolder = "";
                // The comparison is exact, so only upper-case WW selects the WW folder; any other
                // text, including ww, selects BN.
                if (SystemType == "WW")
                {
                    baseFolder = Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\WW\\ImportBag\\";
                }
                else
                {
                    baseFolder = Constant.AppPath + "modules\\gbxxgl\\DataMoveObbevik\\BN\\ImportBag\\";
                }
                path = baseFolder + Foldername;
                try
                {
                    // A path resolving outside the ImportBag folder is reported with the same
                    // not-found alert as a missing file.
                    if (!IsInsideFolder(baseFolder, path))
                    {
                        throw new Exception("没有找到文件");
                    }

                    DataSet IndexDm = new DataSet();
                    DataSet SendDm = new DataSet();
                    DataSet ReceiveDm = new DataSet();
                    MessageReceiveIndex mr = null;

                    try
                    {
                        // MessageReceiveIndex.xml goes into SendDm and MessageSendIndex.xml into
                        // ReceiveDm, and the send table is again looked up by the name
                        // MessageSendIndex.xml.
                        SendDm.ReadXml(path + "\\" + MessageReceiveIndexFile, XmlReadMode.ReadSchema);

                        ReceiveDm.ReadXml(path + "\\" + MessageSendIndexFile, XmlReadMode.ReadSchema);

                        System.Data.DataTable dtSend = null;
                        string msgbagid = "";

                        dtSend = (DataTable)ReceiveDm.Tables["MessageSendIndex.xml"];

                        if (dtSend.Rows.Count > 0)
                        {
                            msgbagid = dtSend.Rows[0]["messagebagname"].ToString();
                        }

                        if (msgbagid != "")
                        {
                            string[] s = msgbagid.Split(',');
                            System.Collections.ArrayList alDM = new System.Collections.ArrayList();
                            for (int i = 0; i < s.Length; i++)
                            {
                                IndexDm = new DataSet();
                                string bagFile = path + "\\" + s[i].ToString();
                                if (!IsInsideFolder(path, bagFile))
                                {
                                    throw new Exception("没有找到文件");
                                }
                                IndexDm.ReadXml(bagFile, XmlReadMode.ReadSchema);
                                alDM.Add(IndexDm);
                            }

                            mr = new MessageReceiveIndex(alDM, ReceiveDm, SendDm, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));
                            mr.ImportBag();

                        }
                        else
                        {
                            IndexDm = new DataSet();
                            IndexDm.ReadXml(path + "\\" + MessageFile, XmlReadMode.ReadSchema);

                            mr = new MessageReceiveIndex(IndexDm, ReceiveDm, SendDm, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));

                            mr.ImportBag();
                        }

                    }
                    catch
                    {
                        // Any load or import failure becomes the same not-found alert. Checkbag is
                        // reached only when this block completed, so mr has been assigned by then.
                        throw new Exception("没有找到文件");
                    }
                    // Checkbag is asked only after ImportBag has run, and its ErrorMessage becomes
                    // the alert text.
                    if (!mr.Checkbag())
                    {
                        throw new Exception(mr.ErrorMessage);
                    }

                    form.Ctx.Put("alert", "");
                }
                catch (Exception ex)
                {
                    form.Ctx.Put("alert", ex.Message.ToString());
                    return mapping.FindForward("success");

                }
            }
            else
            {
                form.Ctx.Put("alert", "没有找到文件");
                return mapping.FindForward("success");
            }
            // This is reached only on success, so foldername is handed on only then.
            form.Ctx.Put("foldername", Foldername);

            return mapping.FindForward("success");
        }

        /// <summary>
        /// This is the same containment test as in the other import action: full paths compared
        /// case-insensitively against the folder plus a trailing separator.
        /// </summary>
        private static bool IsInsideFolder(string folder, string target)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(target).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }



    }
}
