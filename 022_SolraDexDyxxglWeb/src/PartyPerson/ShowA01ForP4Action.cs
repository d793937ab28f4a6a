/*
 * Gathers one P4 person's data for display. personid and nodeid come from the request or, failing
 * that, the context. If either is missing, it stores nulls for a few keys and returns success.
 * Otherwise it loads seven tables through Person methods, each keyed by person, node and P4, and
 * stores each under its own context key. It then resolves the photo path.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.Dyxxgl.Data;
using SolraDex.ezWeb;
using System.Data;
using System.Configuration;
using System.IO;
using SolraDex.Dyxxgl.Data.Person;
using log4net;

namespace SolraDex.Dyxxgl.Web.PartyPerson
{
    public class ShowA01ForP4Action : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Shared by all instances of this action, and used only to record the stack trace of
        /// failures.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(ShowA01ForP4Action));
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string strBJXA0111 = "P4";
            string strPersonId = "";
            strPersonId = request["personid"] ?? "";
            string strNodeID = request["nodeid"] ?? "";
            string strNoHeader = request["noheader"] ?? "";
            try
            {
                if ("" == strPersonId)
                {
                    strPersonId = "" + form.Ctx.Get("personid");
                }
                if ("" == strNodeID)
                {
                    strNodeID = "" + form.Ctx.Get("nodeid");
                }
                //如果都为空，直接返回
                if ("" == strPersonId || "" == strNodeID)
                {
                    // Only A01s, SuperXueli and BJJA98s are set to null here; the other table keys
                    // stay absent.
                    form.Ctx.Put("A01s", null);
                    form.Ctx.Put("SuperXueli", null);
                    form.Ctx.Put("BJJA98s", null);
                    return mapping.FindForward("success");
                }

                // dt is reused for each query; every table is put into the context before the next
                // query overwrites the variable.
                DataTable dt;


                #region A01信息
                dt = Person.GetPersonA01(strPersonId, strNodeID, strBJXA0111);
                form.Ctx.Put("A01s", dt);
                #endregion

                #region A37信息
                dt = Person.GetPersonA37(strPersonId, strNodeID, strBJXA0111);
                form.Ctx.Put("A37s", dt);
                #endregion

                #region A39信息
                dt = Person.GetPersonA39(strPersonId, strNodeID, strBJXA0111);
                form.Ctx.Put("A39s", dt);
                #endregion

                #region C02信息
                dt = Person.GetPersonC02(strPersonId, strNodeID, strBJXA0111);
                form.Ctx.Put("C02s", dt);
                #endregion

                #region SuperZhicheng信息
                dt = Person.GetPersonSuperZhicheng(strPersonId, strNodeID, strBJXA0111);
                form.Ctx.Put("SuperZhicheng", dt);
                #endregion

                #region SuperXueli信息
                dt = Person.GetPersonSuperXueli(strPersonId, strNodeID, strBJXA0111);
                form.Ctx.Put("SuperXueli", dt);
                #endregion

                #region BJJA98信息
                dt = Person.GetPersonBJJA98(strPersonId, strNodeID, strBJXA0111);
                form.Ctx.Put("BJJA98s", dt);
                #endregion

                string strImgPath = "";
                string strZhaoPianPath = ConfigurationManager.AppSettings["ZHAOPIAN_PATH"];
                // Example: ZHAOPIAN_PATH "photos" and id abc give "photos/{abc}.jpg".
                strImgPath = strZhaoPianPath + "/" + (!string.IsNullOrEmpty(strPersonId) ? "{" + strPersonId + "}.jpg" : "{00000000-0000-0000-0000-000000000002}.jpg");
                // The file is checked at Constant.AppPath plus the relative path. When it does not
                // exist, ZPPath becomes empty so the page can leave out the image.
                if (File.Exists(Constant.AppPath + strImgPath))
                {

                }
                else
                {
                    strImgPath = "";
                }
                form.Ctx.Put("ZPPath", strImgPath);
                form.Ctx.Put("noheader", strNoHeader);
                return mapping.FindForward("success");
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged; the message goes to the error view under
                // errInfo.
                log.Error(ex.StackTrace);
                form.Ctx.Put("errInfo", ex.Message);
                return mapping.FindForward("error");
            }
        }
    }
}
