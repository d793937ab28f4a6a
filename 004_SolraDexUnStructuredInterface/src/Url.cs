/*
 * Holds a view URL format string and the parameter entries read from config. GetViewUrl fills that
 * format from the values the caller passes.
 */
namespace SolraDex.UnStructured.Interface
{
    using System.Collections.Generic;

    public class Url
    {
        private string url;

        private List<string> parameters = new List<string>();

        private string formate;

        /// <summary>
        /// 获取视图Url
        /// </summary>
        /// <param name="arrValue">视图参数</param>
        /// <returns>返回视图URL</returns>
        public string GetViewUrl(string[] arrValue)
        {
            // Element i fills {i}, so "view?id={0}" with {"42"} gives "view?id=42". Too few
            // elements throw FormatException, and Parameters is not consulted.
            string result = string.Format(this.formate, arrValue);
            return result;            
        }

        public string Formate
        {
            get { return this.formate; }
            set { this.formate = value; }
        }

        public List<string> Parameters
        {
            get { return this.parameters; }
            set { this.parameters = value; }
        }

    }
}
