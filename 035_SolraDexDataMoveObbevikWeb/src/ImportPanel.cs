/*
 * Imports an unpacked package folder in steps of at most two bags per request, so a large package
 * takes several round trips. indexBag, posted back by the page, says where to resume. The action
 * returns indexBag + 2 and the bag count. After a step's bags are imported the package is checked.
 * Any failure in reading, importing or checking reaches the view as an alert rather than an
 * exception.
 */
using System;
using System.Collections;
using SolraDex.ezWeb.Action;
using static SolraDex.ezWeb.Constant;
using SolraDex.ezWeb.Controller;
using SolraDex.DataMoveObbevik.Data;
using System.Web;
using System.Data;
using System.IO;

namespace SolraDex.DataMoveObbevik.Web
{
    class ImportPanel: Action
    {
        string MessageFile = "Message.xml";
        string MessageReceiveIndexFile = "MessageReceiveIndex.xml";
        string MessageSendIndexFile = "MessageSendIndex.xml";
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            
            string systemtype = WebCommon.GetContextValue(form, request, "systemtype");
            string foldername = WebCommon.GetContextValue(form, request, "foldername");
            // A non-numeric indexBag throws here, because this line is outside every try.
            int indexBag = int.Parse(WebCommon.GetContextValue(form, request, "indexBag") == "" ? "0" : WebCommon.GetContextValue(form, request, "indexBag"));
            // No indexBag at all means the first visit, which goes to the "first" view without
            // importing.
            if (WebCommon.GetContextValue(form, request, "indexBag") == "")
            
                return mapping.FindForward("first");

            string message = "";

            if (systemtype.Trim().Length == 0)
                systemtype = "WW";

            if (foldername.Trim().Length > 0)
            {
                string ImportFilePath = "";

                // foldername is relative to ImportBag, in the form the upload action produces,
                // e.g. "PARTY/123/pkg".
                ImportFilePath = AppPath + "modules\\DataMoveObbevik\\ImportBag\\" + foldername + "";

                try
                {
                    if (!IsUnderFolder(ImportFilePath, AppPath + "modules\\DataMoveObbevik\\ImportBag\\"))
                    {
                        form.Ctx.Put("alert", "没有找到文件");
                        return mapping.FindForward("success");
                    }
                    DataSet messageDataSet = new DataSet();
                    DataSet MessageReceiveIndexSet = new DataSet();
                    DataSet MessageSendIndexSet = new DataSet();

                    MessageReceiveIndex messageRI = null;
                    try
                    {
                        MessageReceiveIndexSet.ReadXml(ImportFilePath + "\\" + MessageReceiveIndexFile, XmlReadMode.ReadSchema);
                        MessageSendIndexSet.ReadXml(ImportFilePath + "\\" + MessageSendIndexFile, XmlReadMode.ReadSchema);
                        DataTable BagDT = null;
                        
                        string BagName = "";
                        // The bag list is the comma-separated messagebagname of the first send
                        // index row.
                        BagDT = MessageSendIndexSet.Tables["MessageSendIndex.xml"];
                        if (BagDT.Rows.Count > 0)
                        {
                            BagName = BagDT.Rows[0]["messagebagname"].ToString();
                        }
                        if (BagName != "")
                        {
                            string[] bags = BagName.Split(',');
                            ArrayList shifttype = new ArrayList();
                            int bagsize = bags.Length;
                            // Picks how many bags this step imports. Trace with 5 bags: indexBag 0
                            // gives 2 (bags 0 and 1), indexBag 2 gives 2, and indexBag 4 gives 5 -
                            // 4 = 1. With two bags or fewer the count is bags.Length whatever
                            // indexBag is.
                            if (bags.Length > 2)
                            {
                                if ((bags.Length-indexBag) > 2)
                                    bagsize = 2;
                                else
                                    bagsize = bags.Length - indexBag;

                            }
                            for (int i = 0; i < bagsize; i++)
                            {
                                messageDataSet = new DataSet();
                                string bagFile = ImportFilePath + "\\" + bags[i+indexBag].ToString();
                                if (!IsUnderFolder(bagFile, ImportFilePath))
                                    throw new Exception("没有找到文件");
                                messageDataSet.ReadXml(bagFile, XmlReadMode.ReadSchema);
                                bool isLast = false;
                                // isLast is decided by name, so any bag whose name equals the
                                // final list entry counts as last.
                                if (bags[i+indexBag].ToString() == bags[bags.Length-1])
                                {
                                    isLast = true;
                                }
                                messageRI = new MessageReceiveIndex(messageDataSet, MessageSendIndexSet, MessageReceiveIndexSet, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), systemtype),isLast);
                                messageRI.ImportBag();

                                // DealMsg runs after each bag's import, but only for the exact,
                                // case-sensitive system type "WW".
                                if (systemtype == "WW")
                                {
                                    messageRI.DealMsg(messageDataSet);
                                }
                            }
                            // Always advances by 2, even when the last step imported only one bag.
                            form.Ctx.Put("indexBag", indexBag + 2);
                            form.Ctx.Put("bagCount", bags.Length);
                        }
                        else
                        {
                            // A package without a bag list is a single Message.xml, imported as
                            // the last bag in one step.
                            messageDataSet.ReadXml(ImportFilePath + "\\" + MessageFile, XmlReadMode.ReadSchema);
                            messageRI = new MessageReceiveIndex(messageDataSet, MessageSendIndexSet, MessageReceiveIndexSet, (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), systemtype), true);
                            messageRI.ImportBag();
                            if (systemtype == "WW")
                            {
                                messageRI.DealMsg(messageDataSet);
                            }
                            form.Ctx.Put("indexBag", indexBag + 2);
                            form.Ctx.Put("bagCount", 1);
                        }
                        
                    }
                    catch (Exception e)
                    {
                        // Read or import errors end the request here, with the message as the
                        // alert and no check run.
                        form.Ctx.Put("alert", e.Message.ToString());
                        return mapping.FindForward("success");
                        
                    }
                    
                    // Checks through the MessageReceiveIndex of the last bag imported in this
                    // step. A failure is thrown so the outer catch turns its ErrorMessage into the
                    // alert.
                    if (!messageRI.Checkbag())
                    {
                        throw new Exception(messageRI.ErrorMessage);
                    }
                    // An empty alert tells the view the step succeeded.
                    form.Ctx.Put("alert","");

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

            form.Ctx.Put("message", message);
            form.Ctx.Put("foldername", foldername);
            form.Ctx.Put("foldername", foldername);

            return mapping.FindForward("success");

        }
        /// <summary>
        /// Full-path, separator-terminated, case-insensitive prefix test, used for both the package
        /// folder and each bag file.
        /// </summary>
        private static bool IsUnderFolder(string path, string baseFolder)
        {
            string full = Path.GetFullPath(path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

    }
}
