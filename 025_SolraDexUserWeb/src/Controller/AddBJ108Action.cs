/*
 * Builds and handles the add page for one BJ108 record. On every call it first works out the next
 * Dmcod from the DAO's current maximum code. It then puts the node tree, the form's record, a
 * DataSource and a DAO into the page context. Without actionAdd in the request it stops there and
 * returns the first forward. On a submit it checks that the name is not taken, fills the
 * server-controlled fields and saves.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
namespace SolraDex.User.Web.Controller
{
	/// <summary>
	///		增加 AddBJ108Action 的摘要说明。
	/// </summary>
	public class AddBJ108Action : SolraDex.ezWeb.Controller.Action
	{
		//构造函数
		public AddBJ108Action()
		{
		}

		/// <summary>
		/// 添加归口信息方法
		/// </summary>
		/// <param name="request">Http请求</param>
		/// <param name="response">Http响应</param>
		/// <param name="form">表单对象</param>
		/// <param name="mapping">映射对象</param>
		/// <returns>返回值</returns>
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			BJ108Form thisForm = form as BJ108Form;
			SolraDex.User.Data.BJ108 theB01 = thisForm.Data;
            BJ108DAO BJ108 = new BJ108DAO();
            // GetMaxDmcod is read as a number below. Up to 99 it is used unchanged as the new
            // code.
            string id = BJ108.GetMaxDmcod();
            // da is the largest existing code as text. Past 99 it holds a letter followed by a
            // digit.
            string da = BJ108.GetMaxDmcodCode().Trim();
            // max is one less than id. It detects the step from purely numeric codes to lettered
            // codes.
            int max = Convert.ToInt32(id) - 1;
            int ifr = BJ108.GetMaxInpFrq();
            // Above 99, codes become one letter plus one digit instead of a larger number.
            if (Convert.ToInt32(id) > 99)
            {
                // If id is 100 and the largest code text is 99, no lettered code exists yet, so
                // the first one is a0.
                if (Convert.ToInt32(id) == 100 && da == max.ToString())
                {
                    id = "a0";
                }
                else
                {
                    // Otherwise the digit after the letter in da is raised by one. For example, a3
                    // gives a4.
                    if (Convert.ToInt32(da.Substring(1)) < 9)
                    {
                        int a = Convert.ToInt32(da.Substring(1)) + 1;
                        id = da.Substring(0, 1) + a.ToString();
                    }
                    else
                    {
                        // When the digit is already 9, the letter moves to the next character and
                        // the digit resets. For example, a9 gives b0, because 'a' plus one is 'b'.
                        char[] arr;
                        arr = da.ToCharArray();
                        int c = Convert.ToInt32(arr[0]) + 1;
                        char ch = (char)(c);
                        id = ch.ToString() + "0";
                    }
                }
            }
            // This second DAO is the one handed to the page and used for the name check and the
            // save.
            BJ108DAO bj108=new BJ108DAO();
            Z_NodeTreeDAO node=new Z_NodeTreeDAO ();
            System.Collections.IList list=null;
			list=node.GetPage();
			form.Ctx.Put("objectNode",list);

			form.Ctx.Put("object",theB01);
			form.Ctx.Put("action","actionAdd");
			form.Ctx.Put("datasource",new DataSource());
			form.Ctx.Put("dao",bj108);

			// ParseRequest writes into the same object as theB01, so the record already in the
			// context as object holds the posted values.
			thisForm.ParseRequest(request);
			if (request["actionAdd"] == null )
				return mapping.FindForward("first");
			//名称是否重复检查
            if (bj108.IsExist(theB01.DmCpt))
            {
                form.Ctx.Put("error", string.Format("已存在名称为{0}的归口!", theB01.DmCpt));
                return mapping.FindForward("error");
            }
            // These assignments override anything ParseRequest read. Group, node, codes, order and
            // flags therefore always come from the server. DmAbr2 and InpAbr copy DmAbr1.
            theB01.DmGrp = "BJ108";
            theB01.NodeID = new Guid("340785D6-8A7E-44F6-9B10-1FC470D2EF0F");
            theB01.Dmcod = id;
            theB01.DmAbr2 = theB01.DmAbr1;
            theB01.InpAbr = theB01.DmAbr1;
            theB01.DmLevCod = id;
            // InpFrq comes from GetMaxInpFrq, read before the page was built.
            theB01.InpFrq = ifr;
            theB01.Attribute = 7;
            theB01.YesPrv = 1;
            theB01.IsCanUse = true;
            bj108.Save(theB01);
			return mapping.FindForward("success");
		}
	}
}
