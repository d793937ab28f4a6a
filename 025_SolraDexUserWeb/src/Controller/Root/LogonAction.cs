/*
 * Handles the logon request: it picks a logon page template, loads the release notes into the view
 * context, then chooses between logout, SSO entry and ordinary name and password logon.
 * Credentials come either from the posted form or from remembered cookies and are checked through
 * the user DAO. On success, the user, node, role and template data are written to session state.
 * Every failure path clears the session, renders the chosen template into "ct" and forwards to
 * "first". After logon, a password-validity check can empty the session again and forward to
 * "passwordExpired" instead of "success".
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Configuration;
using System.Web;
using SolraDex.Security;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Log;
using SolraDex.User.Data;

namespace SolraDex.User.Web.Controller.Root
{
	/// <summary>
	///登录
	/// </summary>
	public class LogonAction : SolraDex.ezWeb.Controller.Action
	{
		/// <summary>
		/// The password cookie is compared to the stored PASSWORD without calling
		/// CryptoString.Encrypt, so it must already hold the stored form, unlike the posted
		/// password.
		/// </summary>
		private const string cookie_user = "user";
		private const string cookie_password = "password";
		private const string cookie_remember = "remember";
		private const string cookie_LogonMode = "LogonMode";

		/// <summary>
		/// Static and shared by all requests; it writes only the security entries for logout and
		/// successful logon.
		/// </summary>
		private static IevLog logger = LogManage.getLogger(typeof(LogonAction));

		/// <summary>
		/// Returns the forward "first", "success" or "passwordExpired". The regions must run in
		/// this order, because IsSso and isLogonOver are computed first and decide which credential
		/// branch runs.
		/// </summary>
		public override ActionForward Execute(System.Web.HttpRequest request, System.Web.HttpResponse response, ActionForm form,ActionMapping mapping)
		{
			#region 变量定义
			//用户输入正确用户名后，转向页面
			String myView="";
			//登录类型：_Model=key 为证书登录（KeyLogon.htm）;
			string _Mode="";

			//证书相关
			if(request["Mode"] ==null)
			{
				_Mode="";
			}
			else
			{
				// Lower-casing means "key", "KEY" and "Key" all select the certificate logon
				// template.
				_Mode=request["Mode"].ToString().ToLower();
			}
			if(_Mode=="key")
			{
                myView = "/modules/user/view/Root/KeyLogon.htm";
			}
			else{
				myView = "/modules/user/view/Root/UserLogon.htm";
			}
			string sVersionValue="";
			string sRedmeContent="";
			string sRootPath=AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
			// ReadMe.txt is read as GB2312 from the application base folder; if the file is
			// missing, this throws before any logon step runs.
			string[] sRedmeValue = File.ReadAllLines(sRootPath+"//ReadMe.txt", Encoding.GetEncoding("GB2312"));
			int i=0;
			// The first line becomes the version, and every line, the first included, is appended
			// with "<br/>". For example, lines "*V2*" and "fix" give version "V2" and content
			// "*V2*<br/>fix<br/>".
			while(i < sRedmeValue.Length)
			{
				if (i==0)
				{
					sVersionValue=sRedmeValue[0];
				}
				sRedmeContent+=sRedmeValue[i]+"<br/>";
				i++;
			}
			sVersionValue=sVersionValue.Replace("*","");
			System.Web.HttpContext.Current.Session["strVersionValue"]=sVersionValue;
			form.Ctx.Put("VersionValue",sVersionValue);
			form.Ctx.Put("RedmeContent",sRedmeContent);
			#endregion

			BAP_USERDAO_EXT bap_userdao = new BAP_USERDAO_EXT();
			BAP_USER user = null;

			#region SSO登录模式
			bool IsSso = false;
			// A missing Password is passed as an empty string, which CheckIsSSOMode treats as SSO
			// whenever SSO_Authentification is "true".
			if( CheckIsSSOMode(request["UserName"],(request["Password"]==null?"":request["Password"])))
			{
				IsSso = true;
				bap_userdao.IsSSO = true;
			}
			#endregion

			#region 是否为第一次使用登录

			bool isLogonOver = false;
			// isLogonOver is true for a posted form (actionLogon is non-empty) or a "true"
			// remember cookie. It stays false only on a plain visit, which is the only case where
			// the SSO_ENTERINTO cookie can start the SSO path.
			if((request["actionLogon"]==null||(request["actionLogon"]==""))&&
				(request.Cookies[cookie_remember]!=null)&&(request.Cookies[cookie_remember].Value=="true"))
			{
				isLogonOver = true;
			}
			else if( request["actionLogon"]!=null&&request["actionLogon"]!="")
			{
				isLogonOver = true;
			}
			#endregion

			#region 清空缓存 进行注销操作
			// Any value of "clear", even an empty one, logs the user out. Each request cookie is
			// sent back expired five days ago so the browser drops it.
			if(request["clear"]!=null)
			{
				logger.Security("注销退出", SecurityType.INFO);

				System.Web.HttpCookie tmpCookie;
				string[] keys=request.Cookies.AllKeys;
				foreach(string key in keys)
				{
					tmpCookie = request.Cookies[key];
					//注销清除所有Cookie
					tmpCookie.Expires=System.DateTime.Today.AddDays(-5);
					response.Cookies.Add(tmpCookie);
				}
				keys=request.Cookies.AllKeys;
				foreach(string key in keys)
				{
					tmpCookie=request.Cookies[key];
					tmpCookie.Expires=System.DateTime.Today.AddDays(-5);
					response.Cookies.Add(tmpCookie);
				}
				// The session user must be read before Clear(), because Clear() empties the
				// session.
				if(System.Web.HttpContext.Current.Session["USER"]!=null)
				{
					user = (BAP_USER)System.Web.HttpContext.Current.Session["USER"];

					//如果用户为强密码登录用户，则注销操作跳转到登录页面时直接使用Key登录
					if( user.isMustUseKey == 1 && IsSso == true && user.UserKey!="")
					{
						myView= "/modules/user/view/Root/KeyLogon.htm";
					}
				}
				Clear();
				string ct = VelocityHelper.Evaluate(form.Ctx,myView);
				form.Ctx.Put("ct",ct);
				return mapping.FindForward("first");
			}
			#endregion

			#region 验证用户登录
			System.Web.HttpCookie sso_enter_into = request.Cookies["SSO_ENTERINTO"];
			// Appending "" turns a missing session entry into an empty string, so any non-empty
			// SSO_ENTERINTO session value enters this path even outside SSO mode.
			if ( (sso_enter_into!=null && IsSso && !isLogonOver) || System.Web.HttpContext.Current.Session["SSO_ENTERINTO"]+""!="")
			{
				string UserID="";
				string IsApp="";
				string UserKey="";
				string AppId="";
				string AppSecret="";
				string locationid=string.Empty;
				//router入口参数
				if (System.Web.HttpContext.Current.Session["SSO_ENTERINTO"] != null)
				{
					string values;
					// The value is split as AppId,UserID,IsApp,locationid, for example
					// "a1,u9,1,L3"; fewer than four parts throws. It is removed from the session
					// first, so it is used only once.
					values=System.Web.HttpContext.Current.Session["SSO_ENTERINTO"].ToString();
					System.Web.HttpContext.Current.Session.Remove("SSO_ENTERINTO");
					string[] v=values.Split(',');
					AppId=v[0].ToString();
					UserID=v[1].ToString();
					IsApp=v[2].ToString();
					locationid = v[3].ToString();
				}

				// When this path is reached only through the cookie, nothing was read from the
				// session, so UserID and AppId stay empty and the "SSOkey" error is shown.
				if( (UserID!="")&& (AppId!="") )
				{
					user = bap_userdao.CheckSSoUserID(AppId,UserID,locationid);
					if(user != null)
					{
						// EnterIndex and OPP_LOCATION_ID are set only when IsApp is non-empty.
						if(IsApp!="")
						{
						System.Web.HttpContext.Current.Session["EnterIndex"]=IsApp;
						System.Web.HttpContext.Current.Session["OPP_LOCATION_ID"] = locationid;
						}
					}
					else
					{
						Clear();

						string ct = VelocityHelper.Evaluate(form.Ctx,myView);
						form.Ctx.Put("ct",ct);
						form.Ctx.Put("error","SSO验证出错,请重新登录");

						return mapping.FindForward("first");
					}
				}
				else
				{
					Clear();

					string ct = VelocityHelper.Evaluate(form.Ctx,myView);
					form.Ctx.Put("ct",ct);
					form.Ctx.Put("error","读取SSOkey出错,请重新登录");

					return mapping.FindForward("first");
				}
			}
			else
			{
			String userName=null, password=null,passwordKey=null;
			if((request["actionLogon"]==null||(request["actionLogon"]==""))&&
				(request.Cookies[cookie_remember]!=null)&&(request.Cookies[cookie_remember].Value=="true"))
			{
				// Remembered logon takes the name and the already-stored password form straight
				// from the cookies.
				userName = request.Cookies[cookie_user].Value;
				password = request.Cookies[cookie_password].Value;
			}
			else
			{
				// A plain visit with no post and no remember cookie just renders the logon page
				// without an error.
				if(request["actionLogon"]==null||request["actionLogon"]=="")
				{
					Clear();
					string ct = VelocityHelper.Evaluate(form.Ctx,myView);
					form.Ctx.Put("ct",ct);
					return mapping.FindForward("first");
				}
	
				string loginName = request["UserName"];

				// The name is split only when "@" comes after the first character. "reg@12345"
				// gives passwordKey "reg" and userName "12345"; "a@b" and "@x" keep the whole
				// string.
				if(loginName.IndexOf("@")>0)
				{
					string[] loginID = loginName.Split('@');
					//如果是企业注册用户登录，则只取红框内的字符串为登录名;reg@360366111122221(数字个数不确定)
					if(loginID[0].ToString().ToLower()=="reg")
					{
						passwordKey=loginID[0].ToString();
						userName= loginID[1].ToString();
					}
					else
						userName = loginName;
				}
				else
					userName = loginName;
				
				// The posted password is encrypted so it can be compared directly with the stored
				// PASSWORD.
				password = CryptoString.Encrypt(request["Password"]);
			}

			// The lookup is by name only; the password is compared further down.
			user = bap_userdao.CheckUser(userName);

			//在不是通过SSO认证，并且用户存在（密码不正确也算用户存在），而且用户设置强制密码登录，
			//则在跳转到登录页面时直接使用Key验证
			if(user != null && user.isMustUseKey == 1 && user.UserKey!="")
			{
				Clear();
				myView= "/modules/user/view/Root/KeyLogon.htm";
				string ct = VelocityHelper.Evaluate(form.Ctx,myView);
				form.Ctx.Put("ct",ct);
				form.Ctx.Put("error","请使用证书登录");
				return mapping.FindForward("first");
			}



			if(user == null)
			{
				// Only in SSO mode is a user missing here looked up in the shared SSO data.
				// Response.Redirect(string) ends the response, so the error lines below run only
				// when no SSO row is found.
				if(IsSso)
				{
					//SSO模式下在该数据库不存在的用户，则进入SSO模块判断处理模块
					//（当B/S_V631该用户密码修改后，跳转到B/S_V510登录，该用户会话都已in，则登录BS_V631，
					//该用户还能登录）
					System.Collections.IList _users = bap_userdao.SSO_CheckUser(userName,password);
					if(_users!=null)
					{
						// This is the index 0, so only the first SSO row supplies the target
						// system.
						int u=int.Parse("0");
						string SsoSysurl = ((System.Data.DataRow)_users[u])["SysNavUrl"].ToString();
						string SysId = ((System.Data.DataRow)_users[u])["nodeid"].ToString();
						string SsoLocationurl = ((System.Data.DataRow)_users[u])["locationurl"].ToString();
						string sso_key = ((System.Data.DataRow)_users[u])["SSOKey"].ToString();
						string locationid = ((System.Data.DataRow)_users[u])["locationid"].ToString();

						if(SsoLocationurl.IndexOf("http://",0)>=0)
						{
							string adress=SsoLocationurl+"/Default.aspx?SSOKEY="+sso_key+"&nodeid="+SysId+"&locationid="+locationid;

							System.Web.HttpContext.Current.Session.Clear();

							response.Redirect(adress);
						}
						else
						{
							string adress="http://"+SsoLocationurl+"/Default.aspx?SSOKEY="+sso_key+"&nodeid="+SysId+"&locationid="+locationid;


							System.Web.HttpContext.Current.Session.Clear();
							
							response.Redirect(adress);
						}
					}
				}

				Clear();
				string ct = VelocityHelper.Evaluate(form.Ctx,myView);
				form.Ctx.Put("ct",ct);
				form.Ctx.Put("error","登录的用户不存在");

				return mapping.FindForward("first");
			}else
			if(user.PASSWORD!=password)
			{
				Clear();
				string ct = VelocityHelper.Evaluate(form.Ctx,myView);
				form.Ctx.Put("ct",ct);
				form.Ctx.Put("error","密码错误");

				return mapping.FindForward("first");
			}
			}
			#endregion

			// SSOLOGON is the flag that the parameterless CheckIsSSOMode() reads.
			if(IsSso)
			{
				System.Web.HttpContext.Current.Session["SSOLOGON"]="Yes";
			}
			

			// The SSO entry path also reaches this point, with the user returned by
			// CheckSSoUserID.
			System.Web.HttpContext.Current.Session["USER"] = user;
			System.Web.HttpContext.Current.Session["USER_ID"] = user.User_ID;
			System.Web.HttpContext.Current.Session["NODE_ID"] = user.NodeID;
			System.Web.HttpContext.Current.Session["USER_NAME"] = user.NAME;
			//UltraWebTab中账号隐藏
			System.Web.HttpContext.Current.Session.Add("mlogon_name",user.LOGON_NAME);
			System.Web.HttpContext.Current.Session["LOCATION_ID"] = user.LocationID;
			System.Web.HttpContext.Current.Session["Node"] = user.Node;

			#region TemplateOfUser
			ArrayList ArrlTemplateOfUser = new ArrayList();
			SolraDex.User.Data.Input_Template myTemplateOfUser=new SolraDex.User.Data.Input_Template();
			// The template list is filled through the ref argument and then stored in the session
			// as it is.
			myTemplateOfUser.SaveTemplateOfUser(user.User_ID.ToString(),ref ArrlTemplateOfUser);
			System.Web.HttpContext.Current.Session["TemplateOfUser"] = ArrlTemplateOfUser;
			#endregion
			
			System.Web.HttpContext.Current.Session["NodeFullName"] = user.Node["FullName"];	
			System.Web.HttpContext.Current.Session["ROLE"] = user.Role;
			System.Web.HttpContext.Current.Session["ROLE_ID"] = user.Role.ROLE_ID;

            SolraDex.User.Web.Common.S_Constant.Init();
			// This throws if PageSize is not configured, after the session has already been
			// filled.
			InitPerUserContext();

			logger.Security("用户登入",SecurityType.INFO);

			string ret = request["ret"]; //在修改密码中提交的重定向参数
			// Only a relative URL that IsLocalUrl accepts is followed. Redirect with true ends the
			// response, so the password-validity check does not run.
			if( (ret!=null) && (ret!="") && IsLocalUrl(ret) )
                response.Redirect(ret, true);
            
            int passwordValidity = 0;

		    #region 检查账户密码的有效性
		    try
            {
                passwordValidity = SolraDex.User.Web.User.PasswordManager.PasswordManager.getPasswordValidity(user.User_ID.ToString());
            }
			catch(Exception e)
            {
                return mapping.FindForward("success");			        
            }

			// Only validity codes 1 and 3 lead to the expiry page; every other value forwards to
			// "success".
			if(1 == passwordValidity
			    || 3 == passwordValidity)
			{
			    int passwordSecurityLevel = 0;
			    // Each lookup falls back to 0 or "" on an exception, so the expiry page still
			    // renders with partial data.
			    try{
    		        passwordSecurityLevel = SolraDex.User.Web.User.PasswordManager.PasswordManager.getPasswordSecurityLevel();
    		    }catch(Exception e){
    		    }
                String department = "";
                try
                {
                    department = SolraDex.User.Web.User.PasswordManager.PasswordManager.getDepartmentOfUser(user.User_ID.ToString());
                }
                catch(Exception e)
                {
                }

    		    int passwordValidTime = 0;
    		    try{
    		        passwordValidTime = SolraDex.User.Web.User.PasswordManager.PasswordManager.getPasswordValidTime();
    		    }catch(Exception e)
    		    {
    		    }
    		    
    		    int daysSinceUpdatePassword = 0;
    		    try{
    		        daysSinceUpdatePassword = SolraDex.User.Web.User.PasswordManager.PasswordManager.getDaysSinceUpdatePassword(user.User_ID.ToString());
    		    }catch(Exception e)
    		    {
    		    }
    		    //清除session, 防止以未修改密码的身份访问系统
		        System.Web.HttpContext.Current.Session.RemoveAll();	
    			// These values come from the local user object, because the session was just
    			// emptied.
    			form.Ctx.Put("logon_name",user.LOGON_NAME);
    			form.Ctx.Put("name",user.RelationPerson);
    		    form.Ctx.Put("department",department);
    		    form.Ctx.Put("telephone",user.TelePhone);
    		    form.Ctx.Put("passwordSecurityLevel",passwordSecurityLevel);
    		    form.Ctx.Put("passwordValidity", passwordValidity);
    		    form.Ctx.Put("passwordValidTime", passwordValidTime);
    			form.Ctx.Put("daysSinceUpdatePassword",daysSinceUpdatePassword);
    		    return mapping.FindForward("passwordExpired");
			}
            #endregion
            else return mapping.FindForward("success");
		}
		#region 个人环境变量   ======protected
			/// <summary>
			/// 初始化用户个人环境变量(根据个人权限定义) ，可重用
			/// </summary>
		private void InitPerUserContext()
		{
            // Appending "" makes a missing PageSize equal to an empty one, so both throw. The same
            // string is stored under two session keys.
            if ( (System.Configuration.ConfigurationSettings.AppSettings["PageSize"] + "") != "")
			{
                System.Web.HttpContext.Current.Session["PAGE_SIZE"] = System.Configuration.ConfigurationSettings.AppSettings["PageSize"];    
                System.Web.HttpContext.Current.Session["PageSize"] = System.Configuration.ConfigurationSettings.AppSettings["PageSize"];    
            }
            else
                throw new System.ApplicationException("read config error: not set PageSize");
            
		}
		#endregion

		/// <summary>
		/// 判断重定向地址是否为本站相对地址
		/// </summary>
		private static bool IsLocalUrl(string url)
		{
			if (url.StartsWith("//") || url.StartsWith("/\\") || url.StartsWith("\\"))
				return false;
			foreach (char c in url)
			{
				if (char.IsControl(c))
					return false;
			}
			Uri uri;
			return Uri.TryCreate(url, UriKind.Relative, out uri);
		}

		/// <summary>
		/// 清空session,cookie
		/// </summary>
		public void Clear()
		{
			// Only the session is emptied; cookies are left as they are.
			System.Web.HttpContext.Current.Session.Clear();
		}

		/// <summary>
		/// 检查是否为SSO登录模式
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="pwd"></param>
		/// <returns></returns>
		private bool CheckIsSSOMode(string userID,string pwd)
		{
			bool ret = false;

			// A missing setting becomes empty, so SSO stays off unless the setting is "true" in
			// any letter case.
			string SSO = ConfigurationManager.AppSettings["SSO_Authentification"]+string.Empty;

			if(SSO.ToLower()=="true")
			{
				// An empty password selects SSO mode at once, without any lookup.
				if(pwd=="")
				{
					ret = true;
					return ret;
				}

				pwd = CryptoString.Encrypt(pwd);
				BAP_USERDAO_EXT ssoUser = new BAP_USERDAO_EXT();
				ssoUser.IsSSO = true;
				BAP_USER user = ssoUser.CheckUser(userID);


				if(user!=null)
				{
					//如果该用户是SSO共享用户,即在当前数据库中可以找到该用户,验证该用户当前SSO数据中其当前的密码是否与共享数据库的密码相同
					System.Collections.IList _users = ssoUser.SSO_CheckUser(userID,pwd);
					// A local user counts as SSO only when the SSO data accepts the encrypted
					// password; a known user with another password gives false.
					if(_users!=null)
					{
						ret = true;
					}

			
				}
				else
				{
					//如果在当前数据库中找不到该用户则进入SSO模式
					ret = true;
				}
			}

			return ret;
		}

		/// <summary>
		/// 检查是否为SSO登录模式(Index.aspx中调用)
		/// </summary>
		/// <returns></returns>
		public bool CheckIsSSOMode()
		{
			string SSO = "";
			
			SSO = ConfigurationManager.AppSettings["SSO_Authentification"]+string.Empty;

			if(SSO.ToLower()=="true")
			{
				// SSO is reused, so a missing SSOLOGON leaves it "true", which is not "yes". The
				// method returns true only when the session flag equals "yes", ignoring case.
				if(System.Web.HttpContext.Current.Session["SSOLOGON"]!=null)
				{
				
					SSO = (System.Web.HttpContext.Current.Session["SSOLOGON"]+string.Empty);
				}
				if(SSO.ToLower()=="yes")
				{
					return (true);
				}
			}

			return false;
		}
	}	
}
