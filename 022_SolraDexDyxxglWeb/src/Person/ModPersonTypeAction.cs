/*
 * Changes the person type (BJXA0111) for a batch of persons by calling the SYNA01_BJXA0111_Change
 * procedure once per id, and forwards to "error" with the message if any call throws.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.DXA.Adapter;
using SolraDex.DXA.Adapter.JalviRex;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using System.Xml.Serialization;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Web.Controller;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    /// <summary>
    /// ModPersonTypeAction 的摘要说明。
    /// </summary>
    class ModPersonTypeAction : Action
    {
        #region private properties

        #endregion

        override public ActionForward Execute(
        HttpRequest request,
        HttpResponse response,
        ActionForm form,
        ActionMapping mapping)
        {
            try
            {
                //获取选中的记录

                bool Result = false;
                string ErrorMsg = "";

                string PersonIDs = request["personid"] == null ? "" : request["personid"];
                string NewType = request["newtype"] == null ? "" : request["newtype"];

                // The ids are 36-character GUID strings joined with no separator, so 72 characters
                // give two ids. Leftover characters after the last full block are ignored.
                int Num = PersonIDs.Length / 36;
                for (int i = 0; i < Num; i++)
                {
                    Result = false;

                    string A00 = PersonIDs.Substring(36 * i, 36);
                    // Each id is sent in its own call. When a later call throws, calls that
                    // already finished are not undone here.
                    DataSource.ExecuteNonQuery("Execute dbo.SYNA01_BJXA0111_Change @A00='" + A00.Replace("'", "''") + "',@NewBJXA0111='" + NewType.Replace("'", "''") + "'");
                }

            }
            catch (Exception e)
            {
                form.Ctx.Put("errInfo", e.Message);
                return mapping.FindForward("error");
            }
            return mapping.FindForward("success");
        }
    }
}
