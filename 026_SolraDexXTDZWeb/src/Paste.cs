/*
 * Offers SQL text helpers to templates: Execute puts a newline, an empty Hashtable, a new Guid and
 * the instance itself into the context, so page templates can call its methods. genAutoData also
 * creates one directly to use TrimTableName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Schema;
using System.Xml.Serialization;
using SolraDex.BAP.Util;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using ICSharpCode.SharpZipLib.Zip;
using NVelocity.Context;

namespace SolraDex.XTDZ.Web
{
    class Paste : SolraDex.ezWeb.Controller.Action
    {
        public override ActionForward Execute(HttpRequest request, HttpResponse response, ActionForm form, ActionMapping mapping)
        {
            form.Ctx.Put("newLine", Environment.NewLine);
            form.Ctx.Put("hash", new Hashtable());
            form.Ctx.Put("guid", System.Guid.NewGuid());

            form.Ctx.Put("this", this);


            return mapping.FindForward("success");
        }

        public string GetParam(string input)
        {
            string output = "";
            // Collects every @name token: "a=@x and b=@y" gives "@x,@y", and text with no token
            // gives "".
            MatchCollection matches = Regex.Matches(input, @"@\w+");
            foreach (Match match in matches)
            {
                output += match.Value + ",";
            }
            if (output.Length == 0)
                return output;
            return output.Substring(0,output.Length -1);

        }

        public IList<string> GetParamArray(string input)
        {
            IList<string> output = new List<string>();
            MatchCollection matches = Regex.Matches(input, @"@\w+");
            foreach (Match match in matches)
            {
                output.Add(match.Value);
            }
            return output;

        }

        public Guid Guid(string guid)
        {
            // A null or empty value yields a new Guid; other text is parsed and throws
            // FormatException if it is not a Guid.
            if (string.IsNullOrEmpty(guid))
            {
                return System.Guid.NewGuid();
            }else
                return new Guid(guid);
            
        }
        public string TrimTableName(string input)
        {
            // Removes every word followed by a dot, so "t.a=s.b" becomes "a=b"; a number like 1.5
            // also loses its "1.".
            return Regex.Replace(input, @"\w+\.", "");
        }
        public string TrimTableName(string input,string tableName)
        {
            // tableName is used as a regex pattern, so any regex characters in it keep their regex
            // meaning.
            string regEx = tableName+ "\\.";
            return Regex.Replace(input, regEx, "");
        }
    }
}
