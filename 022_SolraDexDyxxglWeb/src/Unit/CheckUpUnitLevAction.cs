/*
 * Reports whether an existing unit sits no more than two levels below a selected unit in the
 * zb02_hiber ancestry table, through the levResult context entry. The existing unit is found by
 * its caption oldunitname in zb02, and its level under the selected unitid is read from
 * dmparentlev.
 */
using System;
using NVelocity;
using NVelocity.Context;
using System.Data;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data.SqlClient;
using SolraDex.Dyxxgl.Data;
using SolraDex.DXA.Adapter.JalviRex;
using SolraDex.ezWeb.Log;
using DataSource = SolraDex.Dyxxgl.Data.DataSource;
using PersistenceContext = NVelocity.Context.AbstractContext;

namespace SolraDex.Dyxxgl.Web.Unit
{
    public class CheckUpUnitLevAction : SolraDex.ezWeb.Controller.Action
    {
        #region Execute
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response,
            ActionForm form, ActionMapping mapping)
        {
            // unitid, nodeid and oldunitname are all required; a missing one makes ToString throw.
            string selectedUnitId = request["unitid"].ToString();
            string selectedNodeid = request["nodeid"].ToString();
            string oldUnitName = request["oldunitname"].ToString();

            string sql = "select dmcod from zb02_hiber where dmparentcod = '";

            DataTable dt, dtOldUnit, dtLev, dtTopLev;
            dt = DataSource.ExecuteQuery(sql + System.Guid.Empty.ToString() + "'");

            dtOldUnit = DataSource.ExecuteQuery("select dmcod from zb02 where dmcpt = '" + oldUnitName.Replace("'", "''") + "'");
            // The first unit with that caption is taken; if no unit matches, Rows[0] throws.
            string oldUnitId = dtOldUnit.Rows[0].ItemArray[0].ToString();

            dtLev = DataSource.ExecuteQuery("select dmparentlev from zb02_hiber where dmcod = '" + oldUnitId + "' and dmparentcod = '" + selectedUnitId.Replace("'", "''") + "'");
            dtTopLev = DataSource.ExecuteQuery("select dmparentlev from zb02_hiber where dmcod = '" + oldUnitId + "' and dmparentcod in (select zb02A.dmcod from zb02A, PartyMana_Hiber where zb02A.DmCod=PartyMana_Hiber.DmCod and PartyMana_Hiber.DmParentLev=0 and zb02A.YesPrv=1)");

            // When the selected unit is not an ancestor of the old unit, levResult is not set at
            // all.
            if (dtLev.Rows.Count != 0)
            {
                // Levels 1 and 2 give true and deeper levels give false; for example, a
                // grandparent at level 2 is accepted and a great-grandparent at level 3 is not.
                if (int.Parse(dtLev.Rows[0].ItemArray[0].ToString()) > 2)
                {
                    ((PersistenceContext)form.Ctx).Put("levResult", false);
                }
                else
                {
                    ((PersistenceContext)form.Ctx).Put("levResult", true);
                }
            }
            return mapping.FindForward("success");
        }

        #endregion
    }
}
