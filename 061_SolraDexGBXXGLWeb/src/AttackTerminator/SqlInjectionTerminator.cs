/*
 * Reports whether any given string, or any string inside a given collection, matches a regular
 * expression of suspicious SQL fragments. The pattern comes from the VICIOUSCHARACTER entry of
 * Constant.s_ConstantHashtable when present, and otherwise from vc_normal. The check and checkStr
 * methods both pass that pattern to CheckParams.
 */
using SolraDex.ezWeb;
using System.Collections;
using System.Text.RegularExpressions;

namespace SolraDex.GBXXGL.Web.AttackTerminator
{
  public class SqlInjectionTerminator
  {
    private const string vc_normal = "\\*|(select )|(update )|(insert )|(delete )|( and )|( or )|(')|(exists )|(; )|(<>)|( from )|( into )|(table )|( user )|(backup )|(database)";
    private const string vc_low = "(update )|(insert )|(delete )|(')|(; )|(drop )|(backup )|(alter )";

    public static string viciousCharacter
    {
      get
      {
        return !Constant.s_ConstantHashtable.ContainsKey("VICIOUSCHARACTER") ? vc_normal : Constant.s_ConstantHashtable["VICIOUSCHARACTER"].ToString();
      }
    }

    public static bool check(params object[] args)
    {
      return SqlInjectionTerminator.CheckParams(SqlInjectionTerminator.viciousCharacter, args);
    }

    public bool checkStr(string args)
    {
      return SqlInjectionTerminator.CheckParams(SqlInjectionTerminator.viciousCharacter, new object[] { args });
    }

    /// <summary>
    /// Returns true at the first match and false only when nothing matched. Each string is
    /// lower-cased first, so the lowercase patterns also catch "SELECT ". Null arguments and values
    /// that are neither strings nor collections are skipped. Non-string items inside a collection
    /// are ignored and are not searched further.
    /// </summary>
    public static bool CheckParams(string str_Regex, params object[] args)
    {
      foreach (object obj in args)
      {
        if (obj is string)
        {
          if (Regex.IsMatch(obj.ToString().ToLower(), str_Regex))
            return true;
        }
        else if (obj is ICollection)
        {
          foreach (object item in (ICollection) obj)
          {
            if (item is string && Regex.IsMatch(item.ToString().ToLower(), str_Regex))
              return true;
          }
        }
      }
      return false;
    }
  }
}
