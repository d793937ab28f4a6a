/*
 * Changes the password of a user whose password has expired, and saves that user's contact details
 * at the same time. The logon name selects a BAP_USER row. The typed old password is encrypted
 * with CryptoString and compared with the stored value; on a match, the new password is encrypted
 * and written together with the name, department and telephone. The name and telephone are then
 * copied into Z_NodeTree for the same USER_ID. Every failure forwards to "error", and the first
 * two also refill the context with the posted fields so the form can be shown again.
 */
using System;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using NVelocity.App;
using NVelocity.Context;
using NVelocity.Runtime;
using System.Web;
using SolraDex.Security;
using SolraDex.User.Data;
using System.Data;
namespace SolraDex.User.Web.Controller
{
    /// <summary>
	///	新密码界面过滤
    /// </summary>
    public class UpdateBAP_USERPassWord_passwordExpired : Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            // Any of these may be null when the field is not posted; EscapeSql passes null through
            // and string.Format writes it as an empty string.
            string pLOGON_NAME = request["LOGON_NAME"];
            string name = request["name"];
            string department = request["department"];
            string telephone = request["telephone"];
            string pOLDPASSWORD = request["user_pass_old"];
            string pPASSWORD = request["user_pass"];

            //根据登录账号取出该用户的登录密码，判断原密码是否正确
            //根据登录账号修改该用户的登录密码
            string _sqlExists = @"
                                                SELECT  USER_ID,
                                                        PASSWORD
                                                FROM    BAP_USER
                                                WHERE   LOGON_NAME = '{0}' 
                                                ";
            // Quotes inside the logon name are doubled before it is placed in the quoted literal.
            _sqlExists = string.Format(_sqlExists, EscapeSql(pLOGON_NAME));

            DataTable dataTableExists = new DataTable();
            string uid = "";
            string pwd = "";
            try
            {
                // An empty result makes Rows[0] throw, so an unknown logon name and a failed query
                // both land in the catch below and report that the user does not exist.
                dataTableExists = DataSource.ExecuteQuery(_sqlExists);
                uid = dataTableExists.Rows[0]["USER_ID"].ToString();
                pwd = dataTableExists.Rows[0]["PASSWORD"].ToString();
            }
            catch(Exception e)
            {
                  // Every posted field is echoed back, including the confirmation and
                  // password-policy fields this method never reads, so the redisplayed form keeps
                  // what was typed.
                  form.Ctx.Put("error", "用户名不存在");
                  form.Ctx.Put("logon_name", request["LOGON_NAME"]);
                  form.Ctx.Put("name", request["name"]);
                  form.Ctx.Put("department", request["department"]);
                  form.Ctx.Put("telephone", request["telephone"]);
                  form.Ctx.Put("user_pass_old", request["user_pass_old"]);
                  form.Ctx.Put("user_pass", request["user_pass"]);
                  form.Ctx.Put("reuser_pass", request["reuser_pass"]);
                  form.Ctx.Put("passwordSecurityLevel", request["passwordSecurityLevel"]);
                  form.Ctx.Put("passwordValidity", request["passwordValidity"]);
                  form.Ctx.Put("passwordValidTime", request["passwordValidTime"]);
                  form.Ctx.Put("daysSinceUpdatePassword", request["daysSinceUpdatePassword"]);
                  return mapping.FindForward("error"); 
            }


            string oldpassword1 = "";
            try
            {
                // The check encrypts the typed old password and compares ciphertexts, so it
                // depends on Encrypt giving the same text for the same input; if Encrypt throws,
                // oldpassword1 keeps its initial value and the comparison still runs.
                oldpassword1 = CryptoString.Encrypt(pOLDPASSWORD);
            }
            catch (Exception e) { };

            if (oldpassword1 != pwd)  //原密码错误
            {
                form.Ctx.Put("error", "原密码错误");
                form.Ctx.Put("logon_name", request["LOGON_NAME"]);
                form.Ctx.Put("name", request["name"]);
                form.Ctx.Put("department", request["department"]);
                form.Ctx.Put("telephone", request["telephone"]);
                form.Ctx.Put("user_pass_old", request["user_pass_old"]);
                form.Ctx.Put("user_pass", request["user_pass"]);
                form.Ctx.Put("reuser_pass", request["reuser_pass"]);
                form.Ctx.Put("passwordSecurityLevel", request["passwordSecurityLevel"]);
                form.Ctx.Put("passwordValidity", request["passwordValidity"]);
                form.Ctx.Put("passwordValidTime", request["passwordValidTime"]);
                form.Ctx.Put("daysSinceUpdatePassword", request["daysSinceUpdatePassword"]);         
                return mapping.FindForward("error");
            }
            //修改用户信息sql
            
            string newpassword1 = "";
            try
            {
                newpassword1 = CryptoString.Encrypt(pPASSWORD);
            }
            catch (Exception e)
            {
                // This and the later error forwards put no message or field values into the
                // context.
                return mapping.FindForward("error");
            }

            // PasswordUpdateTime takes the database server's current time, and the row is chosen
            // by the USER_ID read above rather than by the logon name.
            string _sqlexecute = @"
                                                UPDATE BAP_USER SET 
                                                PASSWORD = '{0}', 
                                                RelationPerson = '{1}', 
                                                department = '{2}', 
                                                telephone = '{3}', 
                                                PasswordUpdateTime = GETDATE() 
                                                WHERE   BAP_USER.User_ID = '{4}' 
                                                ";

            //更新用户表
            string _sql1 = string.Format(_sqlexecute, EscapeSql(newpassword1), EscapeSql(name), EscapeSql(department), EscapeSql(telephone), EscapeSql(uid));
            try
            {
                DataSource.ExecuteNonQuery(_sql1);
            }
            catch (Exception e)
            {
                return mapping.FindForward("error");
            }



            string _sqlexecute_Z_NodeTree = @"
                                                    UPDATE  Z_NodeTree
                                                    SET     AdminName = '{0}',
                                                            ContactPhone = '{1}'
                                                    WHERE   USER_ID = '{2}'
                                                    ";

            //更新节点表
            string _sql2 = string.Format(_sqlexecute_Z_NodeTree, EscapeSql(name), EscapeSql(telephone), EscapeSql(uid));
            try
            {
                // Runs only after the BAP_USER update has been applied; a failure here forwards to
                // error without reverting that update.
                DataSource.ExecuteNonQuery(_sql2);
            }
            catch (Exception e)
            {
                return mapping.FindForward("error");
            }

            // The alert script is written straight into the response before the success view is
            // rendered.
            response.Write("<script>alert('密码修改成功，系统将跳转到登录界面')</script>");
            return mapping.FindForward("success");
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b; null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }

};
