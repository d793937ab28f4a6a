/*
 * Lists the units directly below the unit code sent as b00, keeping only those with BJXB0162 = '1'
 * and JB02 code '2N', ordered by ZB02.InpFrq. It hands their code, full name and abbreviation
 * table to the template as erjiDanWeiDT and forwards to success.
 */
using SolraDex.ezWeb.Controller;
using NVelocity;
using SolraDex.ezWeb.Action;
using System.Data;
using SolraDex.GBXXGL.Data;
using System.Web;
namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    /// 处理 把二级单位九项事项赋给下属所有单位代码。
    /// </summary>
    class JiBenQingKuangApplyToAllAction : Action
    {
        public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            //先得到父单位代码
            string erjiDanWeibm = request["b00"]??"";
                //根据上项代码得到所有直属单位
            string sql = @"SELECT ZB02_Hiber.DmCod AS dmcod, zb02.dmcpt as dmcpt, zb02.DmAbr1 AS dmabr1  FROM ZB02_Hiber
				            LEFT JOIN dbo.B01 ON B00 = dbo.ZB02_Hiber.DmParentCod
				            LEFT JOIN JB02 ON JB02.dmcod=BJXB0114
				            LEFT JOIN ZB02  ON ZB02.dmcod = dbo.ZB02_Hiber.DmCod
				            WHERE  B00='{0}'
				            AND  BJXB0162='1' AND jb02.Dmcod='2N'
				            ORDER BY dbo.zb02.InpFrq";
            //得到代码
            sql = string.Format(sql, erjiDanWeibm.Replace("'", "''"));
            DataTable dt = DataSource.ExecuteQuery(sql);
            form.Ctx.Put("erjiDanWeiDT", dt);
          return mapping.FindForward("success");
        }
    }
}
