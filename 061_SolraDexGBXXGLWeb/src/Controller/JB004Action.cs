/*
 * Holds the actions for reserve batch (JB004) records: moving a row up or down in the sort order,
 * editing, and viewing. The move action swaps InpFrq with the neighbouring row the DAO returns. It
 * first separates equal sort codes so the swap actually changes the order. The update action runs
 * in two passes on the same URL: the first shows the record, and the second saves it unless the
 * name is already in use.
 */
using System;
using System.Web;

using SolraDex.GBXXGL.Data;
using SolraDex.GBXXGL.Web.Model;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;


namespace SolraDex.GBXXGL.Web.Controller
{
    /// <summary>
    ///  后备批次--排序上移或者下移
    /// </summary>
    public class MoveUpDownActionHouBeiPiCi : Action
    {
         public MoveUpDownActionHouBeiPiCi()
        {
        }

        public override ActionForward Execute(HttpRequest request, HttpResponse response,
                   ActionForm form, ActionMapping mapping)
        {

            string dmcod = request["Dmcod"];//选择行后备批次ID
            string sortOrderBy = request["direction"];//移动的方向  上移：up 下移：down

            // Both the record ID and the direction are required; a null or empty value sends the
            // request to "error".
            if ((dmcod ?? "") == "" || (sortOrderBy ?? "") == "")
                return mapping.FindForward("error");

            JB004DAO dao = new JB004DAO();
            //得到当前行的后备批次
            JB004 thisRowHouBei = dao.GetJB004(dmcod);
            JB004 otherRowHouBei = null;//上一行或下一行的后备批次
            
            if (thisRowHouBei != null)
            {
                // Any direction other than "up" is treated as a move down.
                if (sortOrderBy == "up")//如果是上移
                {
                    //得到上一行数据
                    otherRowHouBei = dao.GetPreHouBeiPiCi(thisRowHouBei);
                    //下面两步是处理土这样的数据 排序编码重复：1,2,2,4,5,5
                    if (otherRowHouBei != null)//如果得到了上一行的后备批次对象
                    {
                        // With sort codes 1,2,2,4, moving the third row up gives current 2→3. The
                        // swap then leaves current 2 and previous 3, so the rows really change
                        // places.
                        if (thisRowHouBei.InpFrq == otherRowHouBei.InpFrq)//如果当前行与上一行排序编码相同
                            thisRowHouBei.InpFrq += 1;//当前行的排序编码+1
                    }
                }
                else
                {
                    
                    //得到下一行数据
                    otherRowHouBei = dao.GetNextHouBeiPiCi(thisRowHouBei);
                    //下面两步是处理土这样的数据 排序编码重复：1,2,2,4,5,5
                    if (otherRowHouBei != null)//如果得到了下一行的后备批次对象
                    {
                        // Moving down with current 2 and next 2: current becomes 1. The swap then
                        // leaves current 2 and next 1, so the next row sorts first.
                        if (thisRowHouBei.InpFrq == otherRowHouBei.InpFrq)//如果当前行与下一行排序编码相同
                            thisRowHouBei.InpFrq -= 1;//当前行的排序编码-1
                    }

                }
                if (otherRowHouBei != null)//如果得到了上一行或下一行，交换排序编码
                {

                    int temp = thisRowHouBei.InpFrq;
                    thisRowHouBei.InpFrq = otherRowHouBei.InpFrq;
                    otherRowHouBei.InpFrq = temp;

                    
                    // Only written back when a neighbour exists. The current row is always saved
                    // below, even when it has no neighbour and nothing changed.
                    dao.Update(otherRowHouBei, otherRowHouBei.Dmcod);
                }
                dao.Update(thisRowHouBei, thisRowHouBei.Dmcod);//更新当前选中的记录
                // The moved record's ID is returned so the view can find it again.
                form.Ctx.Put("Dmcod", thisRowHouBei.Dmcod);
            }
            // The page number is echoed back so the list reopens on the same page. The request
            // must carry "pageno".
            form.Ctx.Put("pageno", request["pageno"].ToString());
            return mapping.FindForward("success");
        }
    }


    public class UpdateJB004Action : Action
    {
        public UpdateJB004Action() { }

        /// <summary>
        /// A request without "actionUpdate" loads the record for the form. A request with it is a
        /// submit that parses and saves.
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string id = request["bap_sys_id"];
            if ((id ?? "") == "")
                return mapping.FindForward("error");

            form.Ctx.Put("action", "actionUpdate");
            form.Ctx.Put("datasource", new DataSource());
            JB004DAO dao = new JB004DAO();
            form.Ctx.Put("dao", dao);

            if (request["actionUpdate"] == null) //如果是第一个进入 更新页面
            {

                JB004 jb004 = dao.GetJB004(id);
                form.Ctx.Put("object", jb004);
                return mapping.FindForward("first");
            }
            else//如果点击了更新按钮 进入了处理
            {
                // The form must be a JB004Form. Its Data object is filled from the request by
                // ParseRequest before the duplicate check.
                JB004Form myForm = form as JB004Form;
                JB004 jb004 = myForm.Data;
                myForm.ParseRequest(request);

                //判断要修改成 目标
                if (dao.IsExist(jb004.DmCpt, jb004.Dmcod))
                {
                    form.Ctx.Put("object", jb004);
                    form.Ctx.Put("id", id);
                    form.Ctx.Put("error", string.Format("已存在名称为{0}的后备批次!", jb004.DmCpt));
                    return mapping.FindForward("error");
                }
                // Saved under the bap_sys_id from the request.
                dao.Update(myForm.Data, id);
                return mapping.FindForward("success");
            }
        }
    }

    public class ViewJB004Action : Action
    {
        public ViewJB004Action() { }

        /// <summary>
        /// Loads one record by bap_sys_id for display. A missing or empty ID goes to "error".
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            string id = request["bap_sys_id"];
            if ((id ?? "") == "")
            {
                return mapping.FindForward("error");
            }

            JB004DAO dao = new JB004DAO();
            form.Ctx.Put("dao", dao);
            JB004 jb004 = dao.GetJB004(id);
            form.Ctx.Put("object", jb004);
         
            return mapping.FindForward("success");
        }
    }
}
