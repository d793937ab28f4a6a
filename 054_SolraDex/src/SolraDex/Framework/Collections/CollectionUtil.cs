// CollectionUtil: the list/table converter ListExtension.ToDataTable and DataTableExtension.ToList
// call: CreateTable<T> gives a table with one column per public property of T; ConvertTo<T> makes one T
// per row, setting each property that has a column of the same name (DBNull leaves the property unset).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace SolraDex.Framework.Collections
{
    public static class CollectionUtil
    {
        public static DataTable CreateTable<T>()
        {
            DataTable table = new DataTable(typeof(T).Name);
            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(typeof(T)))
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            return table;
        }

        public static List<T> ConvertTo<T>(IList<DataRow> rows)
        {
            List<T> list = new List<T>();
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            foreach (DataRow row in rows)
            {
                T item = Activator.CreateInstance<T>();
                foreach (PropertyDescriptor prop in props)
                    if (row.Table.Columns.Contains(prop.Name) && row[prop.Name] != DBNull.Value)
                        prop.SetValue(item, row[prop.Name]);
                list.Add(item);
            }
            return list;
        }
    }
}
