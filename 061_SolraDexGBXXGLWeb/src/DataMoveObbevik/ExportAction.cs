/*
 * Drives package transfer for one system type. It picks the WW or BN ExportBag folder under the
 * application path, then acts on operate. Value 1 sends a new package. Value 2 reuses or rebuilds
 * the package for a pending or the latest MessageSendIndex row. Value 3 receives pending messages
 * with retries. Value 4 closes receiving and then sends a new package. The path returned by
 * SendMessage becomes PagePath, and any exception's message goes into error, so the view always
 * gets both values and the success forward.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using SolraDex.GBXXGL.Data.DataMoveObbevik;
using SolraDex.GBXXGL.Web;

using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


using NVelocity;

namespace SolraDex.GBXXGL.Web.DataMoveObbevik
{
    class ExportAction:SolraDex.ezWeb.Controller.Action
    {
        public override SolraDex.ezWeb.Action.ActionForward Execute(HttpRequest request, HttpResponse response,SolraDex.ezWeb.Action.ActionForm form,
            SolraDex.ezWeb.Action.ActionMapping mapping)
        {
            // The value is upper-cased here. GetContextValue has already returned "" for missing
            // values or values containing $.
            String SystemType = WebCommon.GetContextValue(form, request, "SystemType").ToUpper();
            String operate = WebCommon.GetContextValue(form, request, "operate");

            String FormMessage = "";


            String Foldername = "";

            // ToLower undoes the upper-casing, so ww in any case matches. An empty value also
            // picks the WW folder and is then replaced by WW below, because Enum.Parse needs a
            // name.
            if (SystemType.ToLower() == "ww" || SystemType.Trim().Length == 0)
            {
                Foldername = Constant.AppPath + @"\modules\gbxxgl\DataMoveObbevik\WW\ExportBag\";
            }
            else
            {
                Foldername = Constant.AppPath + @"\modules\gbxxgl\DataMoveObbevik\BN\ExportBag\";
            }
            string pagepath = "";

            if (SystemType.Trim().Length == 0)
            {
                SystemType = "WW";
            }

            try
            {
               

                MessageSendIndex ms = null;
                if (operate == "1")
                {
                    // This Enum.Parse overload is case-sensitive, so the upper-cased text must
                    // match an AppVariable.SystemType member exactly. If it does not, it throws,
                    // and the outer catch reports that through error.
                    ms = new MessageSendIndex((AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));
                    pagepath = ms.SendMessage(Foldername);

                   
                }
                if (operate == "2")
                {
                    // Rows with State other than 3 count as pending, and only the first returned
                    // row is used. Its index column must hold a GUID string.
                    System.Data.DataTable dsIndex = DataSource.ExecuteQuery(@"select * from  MessageSendIndex where State <>3 and systemid = 1011");
                    if (dsIndex.Rows.Count > 0)
                    {
                        string msg = "";
                        BagMessage bgmg = new BagMessage();
                       
                        // When ExistsMsgBag returns true, the msg it filled through ref becomes
                        // the page path and nothing is sent. Otherwise the package is rebuilt
                        // under the same index GUID.
                        if (bgmg.ExistsMsgBag(Foldername, dsIndex.Rows[0]["index"].ToString(), ref msg))
                        {
                            pagepath = msg;
                        }
                        else
                        {
                            ms = new MessageSendIndex(new Guid(dsIndex.Rows[0]["index"].ToString())
                                , (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));
                            pagepath = ms.SendMessage(Foldername);
                        }
                    }
                    else
                    {
                        // With no pending row, the newest row for systemid 1011, by largest id, is
                        // reused only when its state is 3. Otherwise a new GUID starts a fresh
                        // index.
                        dsIndex = DataSource.ExecuteQuery(@"select  * from  MessageSendIndex where id=(" +
                               " select max(id) from MessageSendIndex where systemid =1011 ) and  MessageSendIndex.state =3");
                        if (dsIndex.Rows.Count > 0)
                        {

                            ms = new MessageSendIndex(new Guid(dsIndex.Rows[0]["index"].ToString())
                              , (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));
                            pagepath = ms.SendMessage(Foldername);

                        }
                        else
                        {
                            Guid g = Guid.NewGuid();
                            ms = new MessageSendIndex(g
                                , (AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));
                            pagepath = ms.SendMessage(Foldername);

                        }
                    }

                }
                if (operate == "3")
                {
                    string tmpStr = MessageReceiveIndex.ReceiveMessage();
                    System.Data.DataTable ds = (DataTable)DataSource.ExecuteQuery("select * from Message_Index_R  inner join MessageReceiveIndex on MessageReceiveIndex.[index]=Message_Index_R.[index] and Message_Index_R.state =1 where MessageReceiveIndex.systemid =1011 ");
                    // retry counts failures of the current row. A failed ReceiveMessage steps i
                    // back so the same row is tried again, and once retry exceeds 3 that row is
                    // set to state 2 and the loop moves on. A row that keeps failing is therefore
                    // tried four times and marked on the fifth pass. retry is reset only when a
                    // row is marked, not after a success.
                    int retry = 0;
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        if (retry > 3)
                        {
                            string sqlStr = " update Message_index_r set state = 2 where msgid='" + ds.Rows[i]["msgid"].ToString().Replace("'", "''") + "'";
                            DataSource.ExecuteNonQuery(sqlStr);
                            retry = 0;
                        }
                        else
                        {
                            if (!MessageReceiveIndex.ReceiveMessage(new Guid(ds.Rows[i]["msgid"].ToString())))
                            {
                                i--;
                                retry++;
                            }
                        }
                    }
                }
                if (operate == "4")
                {
                    // The receive index is set to state 5 only when no Message_Index_R row with
                    // state 1 is left for systemid 1011. The new send that follows runs either
                    // way.
                    string sqlSend = " if not exists ( select message_index_r.state from  messagereceiveindex inner join message_index_r " +
                                                                                     " on  message_index_r.[index]=messagereceiveindex.[index]  " +
                                                                                     " and message_index_r.state =1 and systemid =1011) " +
                                                                                     " update  messagereceiveindex " +
                                                                                     " set messagereceiveindex.state =5 where systemid =1011";
                    DataSource.ExecuteNonQuery(sqlSend);
                    ms = new MessageSendIndex((AppVariable.SystemType)Enum.Parse(typeof(AppVariable.SystemType), SystemType));
                    pagepath = ms.SendMessage(Foldername);
                }

            }
            catch (Exception ex) { FormMessage = ex.Message.ToString(); }

            form.Ctx.Put("PagePath", pagepath);
            form.Ctx.Put("error",FormMessage);

            return mapping.FindForward("success");



        }

    }
}
