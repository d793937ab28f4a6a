/*
 * MemberMoveOutListAction fills the list page. It always loads the organisations that have CanMana
 * = 1 and a D01_Node_R row, ordered by DmLevCod, plus the header field definitions. When
 * "mustFlag" is set, it also loads details of the selected people, whose ids are kept in the
 * session under "select" and separated by colons. MemberMoveOutHeadAction reads s_Constant
 * settings and per-node tables for the session's NODE_ID and turns them into flags in the template
 * context.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.ZuzhiGuanxi;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;
using SolraDex.Dyxxgl.Data.Person;
using SolraDex.BAP.Util;

namespace SolraDex.Dyxxgl.Web.ZuzhiGuanxi
{
    class MemberMoveOutListAction : SolraDex.ezWeb.Controller.Action
    {
        string[] communications = new string[] { "A0104", "A0107", "A0117", "BJJA0801", "BJJA0830", "c0411" };
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // the organisations a member can be moved to (those managed, PartyMana.CanMana)
            form.Ctx.Put("organs", DataSource.ExecuteQuery("select p.DmCod, p.DmAbr1 from PartyMana p inner join D01_Node_R r on r.D00 = p.DmCod where p.CanMana = 1 order by p.DmLevCod",
                CommandType.Text, new SqlParameter[0]));
            // Without "mustFlag", only the organisations and headers are sent, with no person
            // rows.
            if ((request.Params["mustFlag"] ?? "") == "")
            {
                s_FieldsDefineDao transfer1 = new s_FieldsDefineDao();
                DataTable defineTransfer1 = transfer1.Gets_s_FieldsDefineTableByID(communications);

                form.Ctx.Put("header", defineTransfer1);

                return mapping.FindForward("success");
            }
            else
            {
                if ((request.Params["selectedid"] ?? "") != "")
                {
                    // A new selection replaces the stored one, and later requests without
                    // "selectedid" reuse it. If nothing was ever stored, Session["select"] is null
                    // and the ToString call below throws.
                    System.Web.HttpContext.Current.Session["select"] = request.Params["selectedid"];
                }

                string type = request.Params["type"] ?? "";
                if ((type ?? "") == "") { type = form.Ctx.Get("type") + ""; }

                // The stored ids are split on colons, whereas DycdAction splits "p_id" on commas.
                string[] selectedids = System.Web.HttpContext.Current.Session["select"].ToString().Split(':');


                DataTable details = TransferPerson.GetPersonDetails(selectedids);

                s_FieldsDefineDao transfer = new s_FieldsDefineDao();
                DataTable defineTransfer = transfer.Gets_s_FieldsDefineTableByID(communications);

                form.Ctx.Put("header", defineTransfer);

                form.Ctx.Put("persons", details);

                return mapping.FindForward("success");

            }
        }

    }

    /// <summary>
    /// Derives three context entries from the IsObbevik and DBType constants and from the node's
    /// rows in Z_NodeTree_PartySyn and Z_NodeTree_PartyMove.
    /// </summary>
    public class MemberMoveOutHeadAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string type = "select CValue from s_Constant where CName = 'IsObbevik'";
            string type_other = "select CValue from s_Constant where CName = 'DBType'";
            // Both node queries use Session["NODE_ID"], so the action throws if the session lacks
            // it.
            string type_other_1 = "select * from Z_NodeTree_PartySyn where nodeid = '" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "' and notsyn = 1";
            string type_other_2 = "select IsMove from Z_NodeTree_PartyMove where nodeid = '" + System.Web.HttpContext.Current.Session["NODE_ID"].ToString() + "'";
            string isObbevik = "";
            string isLocal = "";
            string isUse = "";
            string notUse = "";
            DataTable dt = DataSource.ExecuteQuery(type);
            DataTable dt_other = DataSource.ExecuteQuery(type_other);
            DataTable dt_other_1 = DataSource.ExecuteQuery(type_other_1);
            DataTable dt_other_2 = DataSource.ExecuteQuery(type_other_2);

            // isUse starts from Z_NodeTree_PartyMove. It is "isHaveMoveRole" only when the first
            // row's IsMove is "1"; having no row or any other value gives "notHaveMoveRole".
            if (dt_other_2.Rows.Count > 0)
            {
                if (dt_other_2.Rows[0].ItemArray[0].ToString() == "1")
                {
                    notUse = "isHaveMoveRole";
                }
                else {
                    notUse = "notHaveMoveRole";
                }
            }
            else {
                notUse = "notHaveMoveRole";
            }

            // IsObbevik "1" puts "true" under "isObbevik" unless the node has a
            // Z_NodeTree_PartySyn row with notsyn = 1. Every other case puts "false" under
            // "notObbevik", so exactly one of the two keys is set.
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0].ItemArray[0].ToString() == "1")
                {
                    if (dt_other_1.Rows.Count > 0)
                    {
                        isObbevik = "false";
                        form.Ctx.Put("notObbevik", isObbevik);
                    }
                    else
                    {
                        isObbevik = "true";
                        form.Ctx.Put("isObbevik", isObbevik);
                    }
                    
                }
                else
                {
                    isObbevik = "false";
                    form.Ctx.Put("notObbevik", isObbevik);
                }
            }
            else
            {
                isObbevik = "false";
                form.Ctx.Put("notObbevik", isObbevik);
            }
            if (dt_other.Rows.Count > 0)
            {
                // DBType "4" sets "isLocal" and also forces isUse to "isHaveMoveRole", overriding
                // the Z_NodeTree_PartyMove result. That override only works because this check
                // runs after that one.
                if (dt_other.Rows[0].ItemArray[0].ToString() == "4")
                {
                    isLocal = "true";
                    notUse = "isHaveMoveRole";
                    form.Ctx.Put("isLocal", isLocal);
                }
                else
                {
                    isLocal = "false";
                    form.Ctx.Put("notLocal", isLocal);
                }
            }
            else
            {
                isLocal = "false";
                form.Ctx.Put("notLocal", isLocal);
            }
            form.Ctx.Put("isUse", notUse);
            return mapping.FindForward("success"); 
        }

    }
}
