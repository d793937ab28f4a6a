/*
 * Lets a user's entries be checked and unchecked in a tree, in the same way as the role version
 * but using GetDanwiByUser. When update is posted, the current tree is compared with the
 * functionid list. Only real changes are sent: checked entries that are no longer selected are
 * removed, and selected entries that were unchecked are added, in one SaveBJ108OfUser call. The
 * tree is then read again for display. Without a user id the error forward is returned.
 */
using System;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.User.Data;
using System.Data;
using System.Collections;
using System.Web.Security ;
using SolraDex.Security;

namespace SolraDex.User.Web.Controller
{
    /// <summary>
    /// 开发许可审批子系统为用户分配使用归口功能类
    /// </summary>
    public class User_GuiKouAssignAction : SolraDex.ezWeb.Controller.Action
    {
        /// <summary>
        /// Passed to every GetDanwiByUser call along with the user and code.
        /// </summary>
        private string systemid = "1013";                   //子系统ID
        private BJ108DAO danweiDao = new BJ108DAO();        //归口数据对象
        private string userid = "";                         //用户ID
        /// <summary>
        /// Used, and shown to the page, when the request carries no bj108ID.
        /// </summary>
        private string bj108ID = "33";                      //归口编码给一个默认值
        
        /// <summary>
        /// 重载Execute方法
        /// </summary>
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            #region 归口类别选择
            // The first row from GetGuikoDmcod gives the default category, and a bjxb0101 value
            // replaces it. list[0] requires at least one row.
            IList list = danweiDao.GetGuikoDmcod();
            DataRow row = list[0] as DataRow;
            form.Ctx.Put("bjxb0101", row["Dmcod"].ToString());
            if ((request["bjxb0101"] ?? "") != "")
            {
                form.Ctx.Put("bjxb0101", request["bjxb0101"]);
            }
            #endregion
            #region 获取用户ID
            if ((request["id"] ?? "") != "")
            {
                userid = request["id"].ToString();
            }
            #endregion
            #region 归口编码选择
            if ((request["bj108ID"] ?? "") != "")
            {
                bj108ID = request["bj108ID"].ToString();
                form.Ctx.Put("bj108ID", request["bj108ID"]);
            }
            else
            {
                form.Ctx.Put("bj108ID", bj108ID);
            }
            #endregion
            // This value stands in for a parent code in the first GetDanwiByUser call. Traverse
            // passes real codes for the deeper levels.
            string zenverex = "zenverex";
            #region 更新权限
            if (userid != "" )
            {
                ArrayList remove = new ArrayList();
                ArrayList add = new ArrayList();
                //获取根节点数据
                DataTable dtRoot = danweiDao.GetDanwiByUser(zenverex, userid,bj108ID,systemid);
                IList listAll = new ArrayList();        // 获取树数据
                if ((request["update"] ?? "") != "")
                {
                    string functionid = "";             //选中的菜单节点ID
                    if ((request["functionid"] ?? "") != "")
                    {
                        functionid = request["functionid"].ToString();
                    }
                      if (dtRoot.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtRoot.Rows)
                        {
                            B01AndRole model = new B01AndRole();
                            model.Dmcod = dr["dmcod"].ToString();
                            model.Dmcpt = dr["dmcpt"].ToString();
                            model.Bjxb0101 = dr["BJXB0101"].ToString();
                            // A rightvalue of 1 marks an entry the user already has.
                            model.IfCheck = (dr["rightvalue"].ToString() == "1" ? true : false);
                            model.DmParentLev = 0;
                            model.ParentID = dr["dmparentcod"].ToString();
                            listAll.Add(model);
                            // Children follow their parent depth first, so the list matches the
                            // tree's order.
                            Traverse(dr["dmcod"].ToString(), ref listAll, 0, userid,bj108ID);
                        }
                    }
                    // Spaces are removed and commas wrap the list so that only whole codes match.
                    // For example, the text 3, 12 becomes ,3,12,, where 12 matches ,12, and 1 does
                    // not match ,1,.
                    string selectedIds = "," + functionid.Replace(" ", "") + ",";
                    for (int i = 0; i < listAll.Count; i++)
                    {
                        B01AndRole model = (B01AndRole)listAll[i];
                        // A checked entry that is absent from the selection is to be removed.
                        if (selectedIds.IndexOf("," + model.Dmcod + ",") == -1 && model.IfCheck)
                        {
                            remove.Add(model.Dmcod);
                        }
                        // A selected entry is added only if it was not already checked, so
                        // unchanged entries are left out of both lists.
                        if (selectedIds.IndexOf("," + model.Dmcod + ",") != -1 && model.IfCheck == false)
                        {
                            add.Add(model.Dmcod);
                        }
                    }
                    // Both lists go to the DAO together.
                    new BJ108DAO().SaveBJ108OfUser(userid,ref add,ref remove);
                }
                #endregion
                #region 选中或取消权限
                // The tree is read again after any update so that IfCheck shows the stored state.
                dtRoot = danweiDao.GetDanwiByUser(zenverex, userid,bj108ID,systemid);
                listAll = new ArrayList();                                                              //重新定义数组
                if (dtRoot.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtRoot.Rows)
                    {
                        string s = dr["rightvalue"].ToString();
                        string s1 = dr["dmcpt"].ToString();
                        B01AndRole model = new B01AndRole();
                        model.Dmcod = dr["dmcod"].ToString();
                        model.Dmcpt = dr["dmcpt"].ToString();
                        model.Bjxb0101 = dr["BJXB0101"].ToString();
                        model.IfCheck = (dr["rightvalue"].ToString() == "1" ? true : false);
                        model.DmParentLev = 0;
                        model.ParentID = dr["dmparentcod"].ToString();
                        listAll.Add(model);
                        Traverse(dr["dmcod"].ToString(), ref listAll, 0, userid,bj108ID);
                    }
                }
                // The page receives the flat, depth-ordered list. Each item carries DmParentLev
                // and ParentID for rebuilding the tree.
                form.Ctx.Put("all", listAll);
                #endregion
                #region 获取最大级次
                string sqlMaxLev = ("select max(DmParentLev)  from zb02_hiber").ToString();
                // The deepest DmParentLev in zb02_hiber goes to the page as LastLev.
                string LastLev = DataSource.ExecuteScalar(sqlMaxLev).ToString();
                form.Ctx.Put("LastLev", LastLev);
                #endregion
                form.Ctx.Put("DataSource", new DataSource());
                form.Ctx.Put("kk", "tttt");
                return mapping.FindForward("success");
            }
            return mapping.FindForward("error");
        }
        private void Traverse(string dmcod,ref IList all, int level, string userid,string bj108ID)
        {
            // Reads the children of dmcod for this user. Each child gets level plus one, and
            // siblings share that depth. Recursion ends at a code that has no rows.
            DataTable dt = danweiDao.GetDanwiByUser(dmcod, userid, bj108ID, systemid); 
            if (dt.Rows.Count > 0)
            {
                level++;
                foreach (DataRow dr in dt.Rows)
                {
                    B01AndRole model = new B01AndRole();
                    model.Dmcod = dr["dmcod"].ToString();
                    model.Dmcpt = dr["dmcpt"].ToString();
                    model.Bjxb0101 = dr["BJXB0101"].ToString();
                    model.IfCheck = (dr["rightvalue"].ToString() == "1" ? true : false);
                    model.DmParentLev = level;
                    model.ParentID = dr["dmparentcod"].ToString();
                    all.Add(model);
                    Traverse(dr["dmcod"].ToString(),ref all,level,userid,bj108ID);
                }
            }
        }
    }
}
