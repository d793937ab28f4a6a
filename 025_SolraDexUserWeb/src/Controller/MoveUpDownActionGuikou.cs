/*
 * Moves one BJ108 record up or down by swapping its InpFrq with the neighbour found by
 * GetPreGuiKou or GetNextGuiKou. Dmcod and direction are both required. Any direction other than
 * up moves the record down.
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
	///		则[上移,下移]归口的Action类(NPC)。
	/// </summary>
	public class MoveUpDownActionGuikou :SolraDex.ezWeb.Controller.Action
	{
		//构造函数
		public MoveUpDownActionGuikou()
		{

		}
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{
			string keycode = request["Dmcod"];
			string command = request["direction"];
			if ( (keycode == null || keycode=="") || (command == null || command == ""))
				return mapping.FindForward("error");
			BJ108DAO bj108=new BJ108DAO();
            BJ108 data = bj108.GetBJ108(keycode);
            BJ108 data2 = null;
            if (data != null)
            {
                if (command == "up")
                {
                    // If the record and its neighbour share one InpFrq, swapping would change
                    // nothing, so the record's value is nudged first. For example, both at 5
                    // moving up gives 6 and 5, and after the swap the record has 5 and the
                    // neighbour 6.
                    data2 = bj108.GetPreGuiKou(data);
                    if (data2 != null)
                    {
                        if (data.InpFrq == data2.InpFrq)
                            data.InpFrq += 1;
                    }
                }
                else
                {
                    data2 = bj108.GetNextGuiKou(data);
                    if (data2 != null)
                    {
                        // Moving down nudges the other way. Both at 5 gives 4 and 5, and after the
                        // swap the record has 5 and the neighbour 4.
                        if (data.InpFrq == data2.InpFrq)
                            data.InpFrq -= 1;
                    }
                }

                // With no neighbour, nothing is swapped. The record is still written back and
                // success is still returned.
                if (data2 != null)
                {
                    int num = data.InpFrq;
                    data.InpFrq = data2.InpFrq;
                    data2.InpFrq = num;

                    bj108.Update(data2, data2.Dmcod);
                }
                // The neighbour is saved before the record itself, each keyed by its own Dmcod.
                bj108.Update(data, data.Dmcod);
                form.Ctx.Put("Dmcod", data.Dmcod);
            }
            // An unknown Dmcod leaves data null, so nothing is written and success is returned
            // without Dmcod in the context.
            return mapping.FindForward("success");
		}
	}
}
