/*
 * Logs a user in from a VPN CA key. The oid request value is Base64 DES text; it is decrypted with
 * the VpnCADesKey setting and looked up as a user key. On failure the normal logon page is
 * rendered into 'ct' with an error and the request forwards to 'first'. On success the session is
 * filled with the user, node, location, input templates, page size and role, a security log entry
 * is written, and the request forwards to 'success'. Both DES helpers use the key string's UTF-8
 * bytes as the key and also as the IV.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using SolraDex.ezWeb;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Cache;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb.Log;
using SolraDex.ezWeb.Template;
using SolraDex.ezWeb.Util;
using SolraDex.User.Data;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;

namespace SolraDex.User.Web.Controller.Root
{
	public class VpnCALogonAction : SolraDex.ezWeb.Controller.Action
	{
        public static String DES_Key = "12345678";

		private static IevLog logger = LogManage.getLogger(typeof(LogonAction));
		public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
		{

            // A missing oid becomes an empty string, which the next check rejects.
            string oid = (request["oid"] ?? "");
			string path = "/modules/user/view/Root/UserLogon.htm";
            string ct = "";

            if(oid == "")
            {
                // The logon page template is rendered with the current context and stored under
                // 'ct' so the 'first' view can show it.
                ct = VelocityHelper.Evaluate(form.Ctx,path);
                form.Ctx.Put("ct",ct);
                form.Ctx.Put("error","CA Key验证未通过,获取oid为空");
                return mapping.FindForward("first");
            }
            
            // A missing or empty VpnCADesKey throws instead of returning to the logon form.
            string DES_KEY = System.Configuration.ConfigurationSettings.AppSettings["VpnCADesKey"];//解密密钥
            if (DES_KEY == null || DES_KEY == "")
                throw new ApplicationException("read config error: not set VpnCADesKey");
            // Text that is not valid Base64 or cannot be decrypted makes DESDeCode throw; nothing
            // here catches that.
            oid = DESDeCode(oid, DES_KEY);

            BAP_USERDAO_EXT dao = new BAP_USERDAO_EXT();

            BAP_USER user = null;

            try
            {
                // Any exception from the lookup is treated the same as finding no user.
                user = dao.CheckUserByUserkey(oid); 
            }
            catch
            {
                user = null;
            }
            
            if (user == null)
            {
                // The error is set before rendering so the rendered logon page can show it.
                form.Ctx.Put("error", "CA Key验证未通过,未找到相应的用户："+oid);
                ct = VelocityHelper.Evaluate(form.Ctx, path);
                form.Ctx.Put("ct", ct);
                return mapping.FindForward("first");

            }
            
            // Other actions read these session keys, such as USER_ID and NODE_ID, which
            // AddUserToRole and AddZ_UnitNodeTreeAction use as creator and node.
            HttpContext.Current.Session["USER"] = user;
            HttpContext.Current.Session["USER_ID"] = user.User_ID;
            HttpContext.Current.Session["NODE_ID"] = user.NodeID;
            HttpContext.Current.Session["USER_NAME"] = user.NAME;

            // 获取用户的单位信息
            HttpContext.Current.Session["LOCATION_ID"] = user.LocationID;
            HttpContext.Current.Session["Node"] = user.Node;

            ArrayList templateOfUser = new ArrayList();
            Input_Template templated = new Input_Template();
            // SaveTemplateOfUser fills the list passed by reference for this user ID; the list is
            // then stored in the session.
            templated.SaveTemplateOfUser(user.User_ID.ToString(), ref templateOfUser);
            HttpContext.Current.Session["TemplateOfUser"] = templateOfUser;
            HttpContext.Current.Session["NodeFullName"] = user.Node["FullName"];
            // A missing PageSize setting throws here, after the user entries are already in the
            // session.
            InitPerUserContext();
            logger.Security("用户登入", SecurityType.登录处理);

            HttpContext.Current.Session["ROLE"] = user.Role;
            HttpContext.Current.Session["ROLE_ID"] = user.Role.ROLE_ID;

        	return mapping.FindForward("success");
		}

        /// <summary>
        /// Copies the PageSize setting into the session under two keys; an absent or empty setting
        /// throws an ApplicationException.
        /// </summary>
        private void InitPerUserContext()
        {
            if (System.Configuration.ConfigurationSettings.AppSettings["PageSize"] != null && System.Configuration.ConfigurationSettings.AppSettings["PageSize"] != "")
            {
                HttpContext.Current.Session["PAGE_SIZE"] = System.Configuration.ConfigurationSettings.AppSettings["PageSize"];
                HttpContext.Current.Session["PageSize"] = System.Configuration.ConfigurationSettings.AppSettings["PageSize"];
            }
            else
                throw new ApplicationException("read config error: not set PageSize");
        }
    
        /// <summary>
        /// DES加密算法：需要（加密密钥）
        /// </summary>
        /// <param name="originalStr"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public string DESEnCode(string originalStr, string sKey)
        {
            // DES needs an 8-byte key and IV, so the key string must encode to exactly 8 UTF-8
            // bytes, or creating the transform throws.
            byte[] key = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(sKey);
            byte[] iv = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(sKey);

            // The input is encoded as ASCII, so characters outside ASCII become '?' before
            // encryption.
            byte[] inputData = System.Text.Encoding.ASCII.GetBytes(originalStr);
            byte[] encryptedData = new byte[0];
            MemoryStream memoryStream = new MemoryStream(inputData.Length);
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            ICryptoTransform encryptor = cryptoProvider.CreateEncryptor((byte[])iv.Clone(), (byte[])key.Clone());
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(inputData, 0, inputData.Length);
            // FlushFinalBlock writes the padded last block; without it the output would lack its
            // final bytes.
            cryptoStream.FlushFinalBlock();

            encryptedData = memoryStream.ToArray();

            memoryStream.Close();
            cryptoStream.Close();
            encryptor.Dispose();
            cryptoProvider.Clear();

            // The result is Base64, the form DESDeCode expects as input.
            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// DES解密算法：需要(解密密钥)
        /// </summary>
        /// <param name="encryptedStr"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public string DESDeCode(string encryptedStr, string sKey)
        {
            byte[] key = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(sKey);
            byte[] iv = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(sKey);

            // Invalid Base64 input throws a FormatException here.
            byte[] inputData = Convert.FromBase64String(encryptedStr);
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            // ECB mode decrypts each 8-byte block on its own, and PKCS7 padding is removed from
            // the last block.
            cryptoProvider.Mode = CipherMode.ECB;
            cryptoProvider.Padding = PaddingMode.PKCS7;
            MemoryStream memoryStream = new MemoryStream(inputData);
            ICryptoTransform dencryptor = cryptoProvider.CreateDecryptor(iv, key);
            CryptoStream cryptoStream = new CryptoStream(memoryStream, dencryptor, CryptoStreamMode.Read);
            StreamReader readr = new StreamReader(cryptoStream);
            // StreamReader reads the plaintext as UTF-8 by default. Only the first line is
            // returned, so text after a line break is dropped, and empty plaintext gives null.
            string strResult = readr.ReadLine();

            readr.Close();
            memoryStream.Close();
            dencryptor.Dispose();
            cryptoProvider.Clear();

            return strResult;
        }

	}
}
