/*
 * Revokes an organisation. It reads the id, reason, approval date and approval number, snapshots
 * the D01 name for the log, and asks NodeRule whether the index must be maintained. It then calls
 * Organ.organChangeField with the nearest parent from partymana_hiber, and on success logs the
 * change and updates the index. A given id always leads to the "next" forward; no id leads to
 * "success".
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using System.Web;
using SolraDex.Dyxxgl.Data;
using SolraDex.Dyxxgl.Data.Common;
using System.Data;
using System.Text.RegularExpressions;
namespace SolraDex.Dyxxgl.Web.Organ
{
    class OrganDeleteAction : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string senconddata = "";
            DataTable sendata;
            SolraDex.ezWeb.Log.DataOpType dataOpType;

            string organId = WebCommon.GetContextValue(form, request, "organId");
            string removeReasons = WebCommon.GetContextValue(form, request, "removeReasons");
            string shenpiDate = WebCommon.GetContextValue(form, request, "shenpiDate");
            // An empty approval date defaults to DateTime.Now.ToString(), whose format follows the
            // current culture.
            if (shenpiDate == "")
            {
                shenpiDate = DateTime.Now.ToString();
            }
            string shenpiNo = WebCommon.GetContextValue(form, request, "shenpiNo");

            if (organId != null && organId != "")
            {
                // The nearest parent is looked up before organChangeField runs and is passed into
                // it.
                string strParent = DataSource.GetNearestParent(organId, "partymana_hiber");


                senconddata = "select D0101 as 组织名称,D00 as GUID from D01 where D00='" + organId.Replace("'", "''") + "'";
                sendata = DataSource.ExecuteQuery(senconddata);
                SolraDex.Dyxxgl.Data.Organ.strLogNewDelD01 = "组织撤销:" + CodeSimple.getLogStringByDataTable(sendata, 0);

                #region
                bool isDeleteObbevik = false;
                // These static AppVariable settings are assigned on every request, before the
                // NodeRule below is created and checked. The connection string comes from the
                // DBConStr app setting.
                DXA.Adapter.JalviRex.AppVariable.conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
                DXA.Adapter.JalviRex.AppVariable.LogPath = System.Web.HttpContext.Current.Request.PhysicalApplicationPath + "MessageLog\\Dy\\";
                DXA.Adapter.JalviRex.AppVariable.PicPath = SolraDex.ezWeb.Constant.AppPath + "照片";
                // The rule is checked before the data change, with CheckRuleVersion on, and its
                // result decides whether the index step runs.
                SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule nrule = new SolraDex.DXA.Adapter.JalviRex.DYGL.NodeRule(organId, "PartyMana", SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UPDATE); nrule.CheckRuleVersion = true;
                isDeleteObbevik = nrule.checkRule();

                #endregion
                // Failure only sets the message; the log snapshot taken above stays in the static
                // field.
                if (SolraDex.Dyxxgl.Data.Organ.organChangeField(organId, strParent, removeReasons, shenpiDate, shenpiNo))
                {
                    dataOpType = SolraDex.ezWeb.Log.DataOpType.Normal;
                    SolraDex.ezWeb.Log.IevLog logger = SolraDex.ezWeb.Log.LogManage.getLogger(typeof(OrganDeleteAction));
                    Regex reg = new Regex(",\\b.*;");
                    if (reg.IsMatch(SolraDex.Dyxxgl.Data.Organ.strLogNewDelD01) && SolraDex.Dyxxgl.Data.Organ.strLogNewDelD01 != "")
                    {
                        logger.DataModify(SolraDex.Dyxxgl.Data.Organ.strLogNewDelD01, SolraDex.Dyxxgl.Data.Organ.strLogOldDelD01, "D01", dataOpType, organId);
                        SolraDex.Dyxxgl.Data.Organ.strLogNewDelD01 = "";
                        SolraDex.Dyxxgl.Data.Organ.strLogOldDelD01 = "";
                    }
                    form.Ctx.Put("infoAlert", "撤消成功!");

                    //判断是否操作索引
                    if (isDeleteObbevik)
                    {
                        try
                        {

                            string[] modParams = { organId, organId };
                            string tables = "D01,PartyMana";
                            string[] sqlZxs = { };

                            // The two ids pair with the two tables and the two UPDATE types. The
                            // statement list is empty, and the last argument is false here, unlike
                            // the other callers.
                            ObbevikCommon.DoObbevik(modParams, tables, sqlZxs, new SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes[] { SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UPDATE, SolraDex.DXA.Adapter.JalviRex.EnumCommon.HandleTypes.UPDATE }, false);

                        }
                        catch (Exception e)
                        {
                            // Rethrown with only the message, so the original exception type and
                            // stack are lost. The revoke has already been applied at this point.
                            throw new ApplicationException(e.Message);

                        }
                    }
                }
                else
                {
                    form.Ctx.Put("infoAlert", "撤消失败，可能有业务逻辑性错误！!");
                }

                // Both outcomes return "next"; the result is told apart only by infoAlert.
                return mapping.FindForward("next");

            }
            return mapping.FindForward("success");
        }
    }
}
