/*
 * Creates or edits a reporting unit that carries only contact data: name, report name, phone,
 * mobile and email. An empty name just shows the form through "first". A new unit gets a GUID, the
 * next display order and unit type 2, and is then linked under ParentUid through
 * UnitControlCommon.setUnitRelation. An existing unit has only its contact columns updated, and
 * both paths forward to "success".
 */
using System;
using System.Data;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using NVelocity.Context;

namespace SolraDex.Stat.Web.MeldaLin.GanBu
{
    /// <summary>
    ///	填报单位编辑Action
    /// </summary>
    class ViewEditAction : SolraDex.ezWeb.Controller.Action
    {
        public ViewEditAction()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string Name = "";
            string RptName = "";
            string Tel = "";
            string MobileTel = "";
            string Email = "";
            string Uid = "";

            int maxOrder = 0;
            string ParentUid = "";
            if (request["ParentUid"] != null) ParentUid = request["ParentUid"];
            form.Ctx.Put("ParentUid", ParentUid);
            // The parent id is exposed as "Uid" as well, so the form has an id to work with before
            // the unit exists.
            form.Ctx.Put("Uid", ParentUid);

            if (request["name"] != null) Name = request["name"].Replace("'", "''");
            if (request["RptName"] != null) RptName = request["RptName"].Replace("'", "''");
            if (request["Tel"] != null) Tel = request["Tel"].Replace("'", "''");
            if (request["MobileTel"] != null) MobileTel = request["MobileTel"].Replace("'", "''");
            if (request["Email"] != null) Email = request["Email"].Replace("'", "''");
            if (request["Uid"] != null) Uid = request["Uid"].Replace("'", "''");

            //保存单位记录
            if (Name == "")
            {
                return mapping.FindForward("first");
            }
            else
            {
                // An empty Uid marks a new unit. The display order is computed only on this path,
                // so an edit never moves a unit.
                if (Uid == "")//新建子单位
                {
                    Uid = System.Guid.NewGuid().ToString();

                    string sql = "select isnull(max(Uorder),0) from Stat_RptUnits";
                    DataTable temp = DataSource.ExecuteQuery(sql);
                    if (temp.Rows.Count > 0)
                        maxOrder = Int32.Parse(temp.Rows[0][0].ToString()) + 1;
                    else
                        maxOrder = 1;


                    // The insert names no columns and relies on the table's column order. The
                    // fields this form does not collect get blank strings, the unit type is 2, and
                    // mobile phone and email go last.
                    string SQL = "insert into Stat_RptUnits values('" + Uid + "'," + maxOrder + ",'" + Name + "','" + RptName + "','" + Tel + "','','','','','','','','','','','','','','','','','',2,'" + MobileTel + "','" + Email + "')";
                    DataSource.ExecuteNonQuery(SQL);

                    // This must come after the insert, because it links the new uid to its parent
                    // and to the session's period.
                    UnitControlCommon.setUnitRelation(Uid, ParentUid);//报送单位的对应关系

                }
                else//修改
                {
                    // Only the five contact columns change. The order, type and every other field
                    // stay as they were.
                    string SQL = "update  Stat_RptUnits set name='" + Name + "',RptName='" + RptName + "',Tel='" + Tel + "',MobileTel='" + MobileTel + "',Email='" + Email + "' where uid='" + Uid + "'";
                    DataSource.ExecuteNonQuery(SQL);
                }
                return mapping.FindForward("success");
            }
        }
    }
}
