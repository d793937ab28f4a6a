/*
 * Wraps a list of string-keyed Object dictionaries; the constructor starts it empty.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace SolraDex.BAP.Util.Ext
{
    public class ObjectCollection
    {
        public ObjectCollection() 
        {
            this.Data = new List<Object>();
        }

        private List<Object> data;

        //get set 
        public List<Object> Data { get => data; set => data = value; }
        
        /// <summary>
        /// Appends to whichever list Data holds at the time, including one assigned through the
        /// setter.
        /// </summary>
        public void Add(Object o) 
        {
            this.Data.Add(o);
        }

    }
}
