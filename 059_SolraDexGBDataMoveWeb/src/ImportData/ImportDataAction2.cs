/*
 * Handles the overseas-travel import step. It reads the selected person IDs and copy fields, and
 * when requested it rewrites the uploaded XML file so that the chosen rows get new a1201 and
 * BJXA1201 values. It then passes the package folder and the a12_A1237 value to ImportEngine and
 * copies the engine's state into the template context. The unit and post selections are always
 * empty here.
 */
using System;
using System.Web;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using System.Data;
using SolraDex.BAP.Util;
using SolraDex.ezWeb;
using NVelocity.Context;
using SolraDex.DataMove.Data;


namespace SolraDex.GBDataMove.Web.ImportData
{
    class ImportDataAction2 : SolraDex.ezWeb.Controller.Action
    {
        WriteLog log = new WriteLog("干部出国（境）导入");

        /// <summary>
        /// The session values FilePathname and FileName must be set, because both are read with
        /// ToString. The other request values default to empty strings.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            
            log.SetFileName("干部出国（境）导入");

            //第一次入库：这边得到的A00值，为新的库里不存在的，但是在老的库里存在，并且a12表中的a00
            //和a02160存在，这两个表的值相等
            string A01_ids =  request["A01_ids"] ?? "";

            string B01_ids = "";
            string B01_ids_Rule = "";
            string D01_ids = "";

            string A_ids = request["A_ids"] ?? "";
             
            //不包含A12表这个系统的Ids
            string  B_ids = "";

            //不包含D02这个系统的Ids
            string D_ids = "";

            string Forlder = HttpContext.Current.Session["FilePathname"].ToString(); //临时文件夹名称
            // This value goes to ImportEngine as its last argument. The a12_A1237 context entry
            // below is read back from the engine.
            string infos = request["a12_A1237"] ?? "";//补录的出国干部信息crc
            //当点中“补录”时才更改
            string A1201Str = request["A1201Str"] ?? ""; //需要更改的a00和a0221
            log.WriteLoge("update a00s:" + A01_ids);
            log.WriteLoge("A_ids:" + A_ids);
            Forlder = Forlder.Replace("/", "\\");
            String path = Constant.AppPath + "modules\\gbxxgl\\ZipFolder\\DataImport\\";
             
            if (Forlder != null && Forlder != "")
            {
                path = path + Forlder;
            }
            // The file is rewritten only when A1201Str was posted, and this happens before the
            // engine is constructed on the same folder.
            if (A1201Str != "")
            {
                reBuildXmlFile(A1201Str, path);
            }
            // This overload takes no ImportDataType argument. The three rule strings and the three
            // have* flags are passed as empty strings.
            ImportEngine e = new ImportEngine(A01_ids, B01_ids, D01_ids, "", "", "", A_ids, B_ids, D_ids, "", path, 1011, 1, "", "", "", log,infos);

            form.Ctx.Put("Index", e.Index.ToString());
            form.Ctx.Put("AlertMessage", e.AlertMessage.ToString());
            form.Ctx.Put("FLAGSuccess", e.FLAGSuccess.ToString());
            form.Ctx.Put("FLAGEnd", e.FLAGEnd.ToString());
            form.Ctx.Put("OrganForPerson", e.OrganForPerson.ToString());
            form.Ctx.Put("D_ids", null);
            form.Ctx.Put("D01_ids", null);
            form.Ctx.Put("D01_ids_Rule", null);
            form.Ctx.Put("A_ids", e.A_ids.ToString()); //人员要拷贝过去的字段
            form.Ctx.Put("A01_ids", e.A01_ids.ToString()); //以及需要被覆盖的人员id数组
            form.Ctx.Put("A01_ids_Rule", e.A01_ids_Rule.ToString()); //要覆盖的，和需要被替换掉的(不需要被覆盖的)，比方说A01_ids_Rule:b=A0117
            form.Ctx.Put("B_ids", e.B_ids.ToString()); //单位要拷贝过去的字段
            form.Ctx.Put("B01_ids", e.B01_ids.ToString()); //以及需要被覆盖的单位id数组
            form.Ctx.Put("B01_ids_Rule", e.B01_ids_Rule.ToString()); //要覆盖的，和需要被替换掉的(不需要被覆盖的)，比方说B01_ids_Rule:b=B0111;q=B0104
            form.Ctx.Put("havegk", e.Havegk.ToString());
            form.Ctx.Put("haveglcs", e.Haveglcs.ToString());
            form.Ctx.Put("havegbsf", e.Havegbsf.ToString());
            form.Ctx.Put("logFileName", e.Log.FFileName); // 本次存储到数据库的日志名称
            form.Ctx.Put("a12_A1237", e.A12_A1237);
            form.Ctx.Put("ForlderPath", e.ForlderPath.ToString());

            return mapping.FindForward("success");
        }
        /// <summary>
        /// 重建要导入的xml
        /// </summary>
        /// <param name="s"></param>
        /// <param name="path"></param>
        private void reBuildXmlFile(string s, string path)
        {
            //当点中“补录”时才更改
            //老库里的a00和a02160替换新库里的a00和a0221

            DataSet ds = new DataSet();
            // The file is the session FileName inside the package folder. The entries are
            // separated by '#', and each has the form a00=oldA1201=BJXA1201=newA1201. For example,
            // "p1=01=X=02" sets a1201 to 02 and BJXA1201 to X on the rows where a00 is p1 and
            // a1201 is 01. Every entry needs four parts, and only the first table is written back,
            // with its schema.
            string fileName = path + "\\" + HttpContext.Current.Session["FileName"].ToString();
            ds.ReadXml(fileName, XmlReadMode.Auto);
            System.Data.DataTable dt = ds.Tables[0];
            //部分用户的需要出国的时候把a00和a1201改了，要替换
            string[] sInfos = s.Split('#');
            for (int i = 0; i < sInfos.Length; i++)
            {
                string item = sInfos[i].ToString();
                string sWhere = "a00='" + item.Split('=')[0].ToString() +
                    "' and a1201 ='" + item.Split('=')[1].ToString() + "'";
                DataRow[] drs = dt.Select(sWhere);
                if (drs.Length != 0)
                {
                    for (int j = 0; j < drs.Length; j++)
                    {
                        drs[j]["a1201"] = item.Split('=')[3].ToString();
                        drs[j]["BJXA1201"] = item.Split('=')[2].ToString();
                    }
                    dt.AcceptChanges();
                }
            }
            dt.WriteXml(fileName, XmlWriteMode.WriteSchema);
        }

    }
}
