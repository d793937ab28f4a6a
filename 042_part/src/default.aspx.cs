/*
 * Serves the entry page of a logon flow: it picks one path from the request parameters and ends
 * each path with a redirect, mostly to /logon.do. When a code parameter is present, it runs a
 * three-step token exchange against an external CA service (request token, then access token, then
 * user key). It then finds the matching local account, writes short-lived cookies and session
 * values, and fetches a list of linked systems. The other paths either pass credentials through
 * from the request, store SSO parameters in session, or forward to a system URL that IsLocalUrl
 * accepts. getInfoFromCA and CreatePostHttpResponse do the HTTP calls, and getXmlToHash and
 * getSystemListToHash turn the XML replies into Hashtables whose keys the steps read.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.Caching;
using System.Web.UI.WebControls;
using SolraDex.BAP.Util;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.IO;
using System.Xml;
using SolraDex.ezWeb;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public partial class Default : System.Web.UI.Page
{
    //默认浏览器DefaultUserAgent
    private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
    /// <summary>
    /// Only one branch runs, checked in this order: code, then friend, then oppType, otherwise
    /// system. A request that carries both code and friend therefore takes the CA path.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Looks up the account with userKey 333. The row's values are not read in this method; the
        // row only has to exist before any branch runs.
        String sql = "SELECT [LOGON_NAME],[PASSWORD] FROM dbo.BAP_USER WHERE userKey='333'";
        DataTable sqlDt = SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql).Tables[0];

        if(sqlDt .Rows .Count == 0)
        {
            // Response.Redirect with a single argument ends the request, so when the table is
            // empty none of the branches below run.
            Response.Redirect("/logon.do?error=用户没有绑定");
        }
        string code = "";

        // Request["code"] searches the query string, form, cookies and server variables in turn,
        // so the code can arrive by any of them.
        if(string.IsNullOrEmpty(Request["code"]) == false)
        {
            code = Request["code"].ToString();
            ShuJuSuoCARZ(code);
        }
        else if(Request["friend"] != null || Request.QueryString["friend"] != null)
        {
            //友好系统登录
            ProcessFriendLogon();
        }
        else if (Request["oppType"] != null)
        {
            string   EnterIndex  =Request["system"];
            string SSOKEY = Request["SSOKEY"];
            string nodeid =Request["nodeid"];
            string CAKEY = Request["CAKEY"];
            string locationid = Request["locationid"];
            string q = Request["q"]==null? "":Request["q"];
            string type = Request["type"] == null ? "" : Request["type"];
            string url = "";
            // When q is set, the parameters are joined with pipes and appended to system, and the
            // result is used only if IsLocalUrl accepts it. For example, system "/a.aspx", nodeid
            // 5, SSOKEY k, type t and locationid 9 give "/a.aspx|5|k|t|9".
            if (q != "")
            {
                url = "|" + nodeid + "|" + SSOKEY + "|" + type + "|" + locationid;
                Response.Redirect(IsLocalUrl(EnterIndex + url) ? EnterIndex + url : "/logon.do");
                return;
            }
            // Appending "" turns a null into an empty string, so both SSOKEY and nodeid must be
            // non-empty. Otherwise url stays empty and the session stores an empty string.
            if ((SSOKEY + "") != "" && (nodeid + "") != "")
            {

                // For example, nodeid 5, SSOKEY k, system s and locationid 9 become "5,k,s,9".
                url = nodeid + "," + SSOKEY + "," + EnterIndex + "," + locationid;
            }
            // Both session keys are written before the redirect, so index.htm and later requests
            // in the same session can read them.
            HttpContext.Current.Session["SSO_ENTERINTO"] = url;
            HttpContext.Current.Session["EnterIndex"] = EnterIndex;
            if (!string.IsNullOrEmpty(EnterIndex))
            {
                Response.Redirect("index.htm");
            }
            else
            {
                //应用系统选择登录
                Response.Redirect("/logon.do");
            }
        }
        else
        {
            string system = Request["system"];
            // A missing system value, or one that IsLocalUrl rejects, falls back to /logon.do.
            Response.Redirect(IsLocalUrl(system) ? system : "/logon.do");
        }
    }

    /// <summary>
    /// Returns true only for URLs that stay on the current host. Backslashes become slashes and
    /// tabs and line breaks are removed first, so "/\\example.org" becomes "//example.org" and is
    /// rejected as protocol-relative. Root-relative paths pass. Absolute URLs pass only with the
    /// http or https scheme and a host equal to the request host, ignoring case. Anything else must
    /// parse as a relative URI that does not start with "//".
    /// </summary>
    private bool IsLocalUrl(string url)
    {
        if (string.IsNullOrEmpty(url)) return false;
        string u = url.Trim().Replace('\\', '/').Replace("\t", "").Replace("\r", "").Replace("\n", "");
        if (u.StartsWith("/")) return !u.StartsWith("//");
        Uri parsed;
        if (Uri.TryCreate(u, UriKind.Absolute, out parsed))
        {
            return (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps)
                && string.Equals(parsed.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }
        return !u.StartsWith("//") && Uri.TryCreate(u, UriKind.Relative, out parsed);
    }
    /// <summary>
    /// Runs when a code is present. Each step calls the CA with getInfoFromCA, parses the reply
    /// with getXmlToHash, and redirects with an error if the call or the parse throws or if the
    /// reply's code is not "0". xmlHashtable is replaced at each step, so a step can only read keys
    /// from the previous step's data element.
    /// </summary>
    private void ShuJuSuoCARZ(string code)
    {
        string systemPath = "";
        // The feature setting must equal "true" in any letter case. A missing setting becomes "",
        // and that also leads to the error redirect.
        string optEnabled = System.Configuration.ConfigurationManager.AppSettings["CA_TYRZAuthentification"] ?? "";
        if (optEnabled.ToLower() != "true" || code == "")
        {
            Response.Redirect("/logon.do?error=登录code为空");
        }
        UriBuilder fullUri = null;
        Hashtable xmlHashtable = null;

        // Endpoint names are appended directly to systemPath, so it must already end where
        // "server.php" can follow, for example with a trailing slash.
        systemPath = System.Configuration.ConfigurationManager.AppSettings["CA_TYRZPath"] ?? "";
        // The consumer key and secret are sent as query values in step one and as form fields in
        // the userlist POST further down.
        string consumer_key = Constant.s_ConstantHashtable["CONSUMER_KEY"].ToString();
        string consumer_secret = Constant.s_ConstantHashtable["CONSUMER_SECRET"].ToString();

        Stream getI = null;
        //获取request_token
        try
        {
            fullUri = new UriBuilder(systemPath + "server.php?act=request_token&consumer_key=" + consumer_key + "&consumer_secret=" + consumer_secret);
            getI = getInfoFromCA(fullUri);
        }
        catch
        {
            // GetLeftPart(UriPartial.Path) keeps only the scheme, host and path, so the query
            // string is left out of the error text.
            Response.Redirect("/logon.do?error=" + fullUri.Uri.GetLeftPart(UriPartial.Path));
        }
        try
        {
            xmlHashtable = getXmlToHash(getI);
            // In the CA replies, code "0" means success; any other code redirects with the reply's
            // message.
            if (xmlHashtable["code"].ToString() != "0")
            {
                Response.Redirect("/logon.do?error=" + xmlHashtable["message"].ToString());
            }
        }
        catch
        {
            // Puts the reply body into the error text, labelled with the step number, so the step
            // that failed can be identified.
            StreamReader r = new StreamReader(getI);
            string js = r.ReadToEnd();
            Response.Redirect("/logon.do?error=step1|" + js);
        }
        //获取accesstoken
        try
        {

            // Step two sends the request-token pair taken from step one's data element.
            string request_token = xmlHashtable["oauth_token"].ToString();
            string request_token_secret = xmlHashtable["oauth_token_secret"].ToString();


            fullUri = new UriBuilder(systemPath + "server.php?act=access_token&consumer_key=" + consumer_key + "&oauth_token_secret=" + request_token_secret + "&oauth_token=" + request_token);

            getI = getInfoFromCA(fullUri);
        }
        catch
        {
            Response.Redirect("/logon.do?error=" + fullUri.Uri.ToString());
        }
        try
        {
            xmlHashtable = getXmlToHash(getI);
            if (xmlHashtable["code"].ToString() != "0")
            {
                Response.Redirect("/logon.do?error=" + xmlHashtable["message"].ToString());
            }
        }
        catch
        {
            StreamReader r = new StreamReader(getI);
            string js = r.ReadToEnd();
            Response.Redirect("/logon.do?error=step2|" + js);
        }

        //获取userkey
        try
        {
            // Step three sends the access token together with the caller's code as uid_code; its
            // data element is expected to carry userkey.
            string token = xmlHashtable["token"].ToString();


            fullUri = new UriBuilder(systemPath + "api.php?act=get_login&token=" + token + "&app_id=" + consumer_key + "&uid_code=" + code);

            getI = getInfoFromCA(fullUri);
        }
        catch
        {
            Response.Redirect("/logon.do?error=" + fullUri.Uri.ToString());
        }
        try
        {
            xmlHashtable = getXmlToHash(getI);
            if (xmlHashtable["code"].ToString() != "0")
            {
                Response.Redirect("/logon.do?error=" + xmlHashtable["message"].ToString());
            }
        }
        catch
        {
            StreamReader r = new StreamReader(getI);
            string js = r.ReadToEnd();
            Response.Redirect("/logon.do?error=step3|" + js);
        }

        DataTable dt = null;
        string sql;

        try
        {
            // Maps the userkey returned by the CA to a local account through a parameterized
            // query.
            sql = "SELECT [LOGON_NAME],[PASSWORD] FROM dbo.BAP_USER WHERE userKey=@userKey";
            dt = SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql, new SqlParameter("@userKey", xmlHashtable["userkey"].ToString())).Tables[0];
        }
        catch
        {
            Response.Redirect("/logon.do?error=userkey查询库sql报错");
        }



        try
        {
            if (dt.Rows.Count == 0)
            {
                Response.Redirect("/logon.do?error=用户没有绑定");
            }
            string user = dt.Rows[0]["LOGON_NAME"].ToString();
            string password = dt.Rows[0]["PASSWORD"].ToString();
            DateTime now = System.DateTime.Now;
            // The TimeSpan arguments are 0 days, 0 hours, 0 minutes and 10 seconds, so all three
            // cookies expire ten seconds after they are written.
            TimeSpan d = new TimeSpan(0, 0, 0, 10);
            HttpCookie cookie = new HttpCookie("remember", "true");
            cookie.Expires = now.Add(d);
            Response.Cookies.Add(cookie);
            cookie = new HttpCookie("user", user);
            cookie.Expires = now.Add(d);
            Response.Cookies.Add(cookie);
            cookie = new HttpCookie("password", password);
            cookie.Expires = now.Add(d);
            Response.Cookies.Add(cookie);

            // Whether or not the key existed before, TYRZLOGON ends up holding "Yes".
            if (HttpContext.Current.Session["TYRZLOGON"] != null)
            {
                HttpContext.Current.Session.Remove("TYRZLOGON");
            }
            HttpContext.Current.Session["TYRZLOGON"] = "Yes";


        }
        catch (Exception ex)
        {
            Response.Redirect("/logon.do?error=参数齐全,系统初始化报错"+ex .Message );
        }
        try
        {
            // Posts the key, secret and userkey to userlist.php as form fields. On code "0" the
            // session holds HTML links; on another code it holds the text read from the stream; on
            // an exception it holds an error string.
            string doUri = systemPath + "userlist.php";
            Encoding encoding = Encoding.GetEncoding("utf-8");
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("app_key", consumer_key);
            parameters.Add("app_secret", consumer_secret);
            parameters.Add("userkey", xmlHashtable["userkey"].ToString());

            HttpWebResponse response = CreatePostHttpResponse(doUri, parameters, encoding);

            getI = response.GetResponseStream();
            xmlHashtable = getSystemListToHash(getI);
            if (xmlHashtable["code"].ToString() == "0")
            {
                if (HttpContext.Current.Session["TYRZ_SystemList"] != null)
                {
                    HttpContext.Current.Session.Remove("TYRZ_SystemList");
                }
                HttpContext.Current.Session["TYRZ_SystemList"] = xmlHashtable["systemList"].ToString();
            }
            else
            {
                StreamReader rs = new StreamReader(getI);
                string js = rs.ReadToEnd();
                HttpContext.Current.Session["TYRZ_SystemList"] = js;

            }
        }
        catch
        {
            HttpContext.Current.Session["TYRZ_SystemList"] = "调用平台接口返回结果报错";
        }
        try
        {
            // An optional systemid is looked up in JB_SystemID to find a navigation URL. tyrzIndex
            // stays empty when systemid is missing or has no row.
            string systemid = Request["systemid"] ?? ""; //参数传入登录后默认首页
            string targetIndex = "";
            if (systemid != "")
            {
                sql = "SELECT SysNavUrl FROM dbo.JB_SystemID WHERE SystemID=@SystemID";
                dt = SqlHelper.ExecuteDataset(ConfigurationSettings.AppSettings["DBConStr"], CommandType.Text, sql, new SqlParameter("@SystemID", systemid)).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    targetIndex = dt.Rows[0]["SysNavUrl"] + "";
                }
            }
            if (HttpContext.Current.Session["tyrzIndex"] != null)
            {
                HttpContext.Current.Session.Remove("tyrzIndex");
            }
            HttpContext.Current.Session["tyrzIndex"] = targetIndex;
        }
        catch
        {
            Response.Redirect("/logon.do?error=首页设置报错");
        }
        // Every successful path ends here, and /logon.do receives the cookies and session values
        // set above.
        Response.Redirect("/logon.do");
    }
    /// <summary>
    /// Takes user and password from the request, using empty strings when they are absent, writes
    /// the same three ten-second cookies as the CA path, and redirects to /logon.do.
    /// </summary>
    private void ProcessFriendLogon()
    {
        string user = "";
        string password = "";
        if (Request["user"] != null)
        {
            user = Request["user"].ToString();
        }
        else if (Request.QueryString["user"] != null)
            user = Request.QueryString["user"].ToString();
        if (Request["password"] != null)
        {
            password = Request["password"].ToString();
        }
        else if (Request.QueryString["password"] != null)
            password = Request.QueryString["password"].ToString();

        DateTime now = System.DateTime.Now;
        TimeSpan d = new TimeSpan(0, 0, 0, 10);
        HttpCookie cookie = new HttpCookie("remember", "true");
        cookie.Expires = now.Add(d);
        Response.Cookies.Add(cookie);
        cookie = new HttpCookie("user", user);
        cookie.Expires = now.Add(d);
        Response.Cookies.Add(cookie);
        cookie = new HttpCookie("password", password);
        cookie.Expires = now.Add(d);
        Response.Cookies.Add(cookie);
        Response.Redirect("/logon.do");
    }

    /// <summary>
    /// 处理CA数据
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    public Hashtable getXmlToHash(Stream stream)
    {
        // Expects a root element ret containing code and message. On code "0", every child of
        // ret/data is added under its element name. For example,
        // <ret><code>0</code><message>ok</message><data><token>t</token></data></ret> yields the
        // keys code, message and token. A missing node or a repeated child name throws, and the
        // callers turn that into an error redirect.
        Hashtable ht = new Hashtable();
        XmlDocument doc = new XmlDocument();
        doc.Load(stream);
        XmlElement rootElement = doc.DocumentElement;
        XmlNode node = rootElement.SelectSingleNode("/ret/code");
        ht.Add("code", node.InnerText);
        node = rootElement.SelectSingleNode("/ret/message");
        ht.Add("message", node.InnerText);
        if (ht["code"].ToString() == "0")
        {
            node = rootElement.SelectSingleNode("/ret/data");
            foreach (XmlNode tehNode in node.ChildNodes)
            {

                ht.Add(tehNode.Name, tehNode.InnerText);
            }

        }
        return ht;
    }
    /// <summary>
    /// 获取跳转系统列表集合成expirse
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    public Hashtable getSystemListToHash(Stream stream)
    {
        Hashtable ht = new Hashtable();
        XmlDocument doc = new XmlDocument();
        doc.Load(stream);
        XmlElement rootElement = doc.DocumentElement;
        XmlNode node = rootElement.SelectSingleNode("/ret/code");
        ht.Add("code", node.InnerText);
        node = rootElement.SelectSingleNode("/ret/msg");
        ht.Add("message", node.InnerText);
        string tempHtml = "";
        if (ht["code"].ToString() == "0")
        {
            XmlNodeList xnl = rootElement.SelectNodes("/ret/resource");
            foreach (XmlNode tehNode in xnl)
            {
                Hashtable resourceht = new Hashtable();
                foreach (XmlNode resourceChildNode in tehNode.ChildNodes)
                {
                    resourceht.Add(resourceChildNode.Name, resourceChildNode.InnerText);
                }
                string url = HttpUtility.UrlDecode(resourceht["url"].ToString(), System.Text.Encoding.UTF8);

                tempHtml = tempHtml + "<a href='" + url + "' target='_self'>" + resourceht["appname"].ToString() + "</a>";

            }
            ht.Add("systemList", tempHtml);

        }
        return ht;
    }
    /// <summary>
    /// 从CA获取数据
    /// </summary>
    /// <param name="uri"></param>
    /// <returns></returns>
    public Stream getInfoFromCA(UriBuilder uri)
    {
        // Sends a GET and copies the whole body into a MemoryStream in 4096-byte chunks, rewinding
        // it to position 0. The web response can then be disposed while the caller still parses
        // the copy. A failing request throws from GetResponse, and the callers catch that.
        Stream stream = null;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri.Uri);//创还提交请求
        using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())//获取请求回应
        using (Stream rs = res.GetResponseStream())
        {
            stream = new MemoryStream();
            byte[] buf = new byte[4096];
            int n;
            while ((n = rs.Read(buf, 0, buf.Length)) > 0)
            {
                stream.Write(buf, 0, n);
            }
            stream.Position = 0;
        }
        return stream;

    }

    /// <summary>
    /// Accepts a server certificate only when no SSL policy error is reported.
    /// </summary>
    private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
        return errors == SslPolicyErrors.None;
    }

    /// <summary>
    /// 创建POST方式的HTTP请求
    /// </summary>
    public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, Encoding charset)
    {
        // Assigning ServicePointManager.ServerCertificateValidationCallback affects every request
        // in the application domain, not only this one. The request uses HTTP/1.0 and sends a
        // form-encoded POST body.
        HttpWebRequest request = null;

        //HTTPSQ请求  
        ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
        request = WebRequest.Create(url) as HttpWebRequest;
        request.ProtocolVersion = System.Net.HttpVersion.Version10;
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        request.UserAgent = DefaultUserAgent;

        //如果需要POST数据    
        if (!(parameters == null || parameters.Count == 0))
        {
            // Joins the pairs as key=value separated by "&", in dictionary order; for example,
            // app_key k and app_secret s become "app_key=k&app_secret=s".
            StringBuilder buffer = new StringBuilder();
            int i = 0;
            foreach (string key in parameters.Keys)
            {
                if (i > 0)
                {
                    buffer.AppendFormat("&{0}={1}", key, parameters[key]);
                }
                else
                {
                    buffer.AppendFormat("{0}={1}", key, parameters[key]);
                }
                i++;
            }
            byte[] data = charset.GetBytes(buffer.ToString());
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
        }

        // The caller owns the returned response and reads its stream directly.
        return request.GetResponse() as HttpWebResponse;
    }


}
