/*
 * Holds process-wide license state in static fields and fills it from the database, a license file
 * and a hardware key. InitLicense reads the database type and treats type 4 as stand-alone and
 * licensed. Otherwise it loads the license file, checks its expiry and compares the row count of
 * bap_user with the licensed limit, writing a message to Err on each failure. InitDog sets Dog
 * from the key's presence and the configured product ID. CanCreateUser and CanCreateNode read
 * userCount and isStandAloneVersion, so until InitLicense sets them both return false.
 */
using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Configuration;
using log4net;
using Security;
using System.IO;
using SolraDex.BAP.Util;

namespace SolraDex.ezWeb.Util
{
   public class SecurityHelper
    {
       public static log4net.ILog log = log4net.LogManager.GetLogger(typeof(SecurityHelper));

       public static bool License = false;
       public static bool Dog = false;
       public static LicensEntity LE = null;
       public static GXLicensing GXLicense = null;
       /// <summary>
       /// Computed once, when the type is first used, so the default Err message below can embed
       /// it.
       /// </summary>
       public static string MachineCode = new GXLicensing().GetMachineCode();
       public static string Err = "软件没有授权，请联系示例科技<br>您的机器号为：<br>" + MachineCode;
       /// <summary>
       /// Licensed user limit parsed from LE.Parameters; it stays 0 until InitLicense gets past the
       /// expiry check.
       /// </summary>
       public static int userCount = 0;

       /// <summary>
       ///  是否是单机版，单机版没有用户授权限制
       /// </summary>
       public static bool isStandAloneVersion = false;

       public static void InitLicense()
       {
           string connection = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
           try
           {

               string sql = "SELECT CValue FROM dbo.s_Constant WHERE CName ='DBType'";
               // Concatenating with an empty string turns a null scalar into an empty string, so
               // Trim below does not throw.
               string dbType = SqlHelper.ExecuteScalar(connection, CommandType.Text, sql) + "";
               log.Error("dbType:" + dbType);
               // Database type 4 skips every license file, expiry and user-count check.
               if (dbType.Trim() == "4")
               {
                   License = true;
                   isStandAloneVersion = true;
                   return;
               }
               

           }
           catch (Exception ex) {
               // On a database error, License keeps its previous value (false by default) and Err
               // carries the exception message.
               Err =ex.Message;
               log.Error(ex.Message);
               return;
           }

           string licenseFile = AppDomain.CurrentDomain.BaseDirectory + @"license\license.lrc";
           log.Debug("当前机器的机器码为：" + MachineCode);
           // Without the file the method returns, leaving License unchanged and Err at its
           // machine-code message.
           if (File.Exists(licenseFile))
           {
               FileInfo fileinfo = new FileInfo(licenseFile);
               // Resets attributes such as read-only or hidden before GXLicensing opens the file.
               fileinfo.Attributes = FileAttributes.Normal;              
           }
            
           else return;



           GXLicense = new GXLicensing(licenseFile);
           License = GXLicense.License;
           LE = GXLicense.LE;

           if (!GXLicense.IsCanUseOfDateNow())
           {
               // A default DateTime (year 1) selects the message without an expiry date.
               if (LE.DateTime == new DateTime())
                   Err = "注册序列号过期了，请联系示例科技，您不能尝试修改机器日期来使用本软件。";
               else Err = "注册序列号过期了，请联系示例科技，过期时间为" + LE.DateTime.ToShortDateString();
               License = false;
               Err = Err + "<br>您的机器号为：" + MachineCode;
               return;

           }

           // Parameters is expected to hold the user limit as an integer; Parse throws on anything
           // else, and this call is not inside a try.
           userCount = Int32.Parse(LE.Parameters);
           log.Debug("当前机器的授权限制日期为：" + LE.DateTime);
           log.Debug("当前机器的授权限制用户数为：" + userCount);

           int userNum = 0;
           string sqlstr = "select count(*) from bap_user";
           try
           {
               string connetctionStr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
               userNum = (int)SqlHelper.ExecuteScalar(connetctionStr, CommandType.Text, sqlstr);
               // A count equal to the limit still passes: 10 users with a limit of 10 stays
               // licensed.
               if (userNum > userCount)
               {
                   License = false;
                   Err = "当前用户数为：" + userNum + "<br>超过了授权限制用户数：" + userCount + "<br>您的机器号为：" + MachineCode;
               }
           }
           catch (Exception ex)
           {
               log.Error(ex.Message);
               log.Error(ex.StackTrace);
               License = false;
               Err = "数据库网络不通或配置错误。";
           }

       }

       public static void InitDog()
       {

           bool existdog = Solradex.Public.Dog.DogSecurityControl.ExistDog();
           if (!existdog)
           {
               Dog = false;
               Err = "请插入加密狗。";
           }
           else
           {
               string productid = "";
               try
               {
                   productid = System.Configuration.ConfigurationManager.AppSettings["ProductID"];
               }
               catch 
               {
                   Err = "请联系示例科技配置产品版本。";
                   return;
               }
               // An empty product ID counts as a failed key check.
               if (productid != "")
               {
                   Dog = Solradex.Public.Dog.DogSecurityControl.CanLogon(productid);
               }
               else
               {
                   Dog = false;
               }

               if (!Dog)
               {
                   Err = "请插入加密狗或配置产品ID。";
               }
           }
       }

       /// <summary>
       /// Allows a new user only while the row count is below the limit: with a limit of 10, 9
       /// users gives true and 10 gives false. A query error gives false.
       /// </summary>
       public static bool CanCreateUser()
       {
           if (isStandAloneVersion)// 不是单机版,才限制新建用户
               return true;
           int userNum = 0;
           string sqlstr = "select count(*) from bap_user";
           try
           {
               string connetctionStr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
               userNum = (int)SqlHelper.ExecuteScalar(connetctionStr, CommandType.Text, sqlstr);
               if (userNum >= userCount)
                   return false;
           }
           catch (Exception)
           {
               return false;
               
           }
           return true;
       }
       /// <summary>
       /// Counts bap_user rows like CanCreateUser but stops one earlier: with a limit of 10 it
       /// returns false from 9 users on.
       /// </summary>
       public static bool CanCreateNode()
       {
           if (isStandAloneVersion)// 不是单机版,才限制新建用户
               return true;
           int userNum = 0;
           string sqlstr = "select count(*) from bap_user";
           try
           {
               string connetctionStr = System.Configuration.ConfigurationManager.AppSettings["DBConStr"];
               userNum = (int)SqlHelper.ExecuteScalar(connetctionStr, CommandType.Text, sqlstr);
               if (userNum >= userCount-1)
                   return false;
           }
           catch (Exception)
           {
               return false;

           }
           return true;
       }
    }
}
