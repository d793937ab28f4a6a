/*
 * Provides a string-keyed dictionary type named Object and a collection that wraps a list of them,
 * where Add appends through the Data property.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.ezWeb.Ext {
    public class Object : Dictionary<string, object> {
        public Object() {
        }
    }

    public class ObjectCollection {
        List<Object> _data;

        public ObjectCollection() {
            Data = new List<Object>();
        }

        public List<Object> Data {
            get { return _data; }
            set { _data = value; }
        }

        public void Add(Object o) {
            Data.Add(o);
        }
    }
}
