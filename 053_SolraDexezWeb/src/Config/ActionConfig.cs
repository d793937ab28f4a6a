/*
 * Holds what one action element declares: the request path that selects it, the form and type
 * names with the assembly they come from, descriptive fields, the owning module and a table of
 * named forwards. ConfigLoader fills these values, and ModuleConfig indexes the object by its
 * lowercased Path.
 */
using System;
using System.Web;
using System.Collections;
using SolraDex.ezWeb.Action;
using SolraDex.ezWeb.Controller;
using SolraDex.ezWeb;
using SolraDex.BAP.Util;

namespace SolraDex.ezWeb.Config
{
    public class ActionConfig
    {
        private string name;
        private string path;
        private string scope;
        private bool validate;
        private string input;
        private string catalog;
        private string asm;
        private string form;
        private string type;
        private ModuleConfig module;

        /// <summary>
        /// forward 与 ActionForward之间的关系与结合？
        /// </summary>
        private System.Collections.Hashtable forwards = new System.Collections.Hashtable();

        /// <summary>
        /// Same lookup as ActionMapping.FindForward: an unknown name gives null.
        /// </summary>
        public ActionForward FindForwardConfig(String name)
        {
            Object f = this.forwards[name];
            if (f != null) return (ActionForward)f;
            return null;
        }

        public override string ToString()
        {
            // Lists Name through Type one per line; Catalog, Id, Desc and Module are not included.
            return string.Format("Name={0}\r\nPath={1}\r\nScope={2}\r\nValidate={3}\r\nInput={04}\r\nAsm={5}\r\nForm={6}\r\nType={7}\r\n", Name, Path, Scope, Validate, Input, Asm, Form, Type);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public string Scope
        {
            get { return scope; }
            set { scope = value; }
        }
        public bool Validate
        {
            get { return validate; }
            set { validate = value; }
        }

        public string Input
        {
            get { return input; }
            set { input = value; }
        }
        /// <summary>
        /// Keys are forward names and values are ActionForward objects; ConfigLoader adds with
        /// Hashtable.Add, so a name can appear only once per action.
        /// </summary>
        public Hashtable Forwards
        {
            get { return forwards; }
        }

        public string Catalog
        {
            get { return catalog; }
            set { catalog = value; }
        }
        
        public string Asm
        {
            get { return asm; }
            set { asm = value; }
        }
        public string Form
        {
            get { return form; }
            set { form = value; }
        }
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// 关联的模块
        /// </summary>
        public ModuleConfig Module
        {
            get { return module; }
            set { module = value; }
        }

        /// <summary>
        /// 标识
        /// </summary>
        string id;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 描述
        /// </summary>
        string desc;

        public string Desc
        {
            get { return desc; }
            set { desc = value; }
        }
    }
}
