/*
 * Extension methods on List<T>. Distinct builds a new list that keeps the first occurrence of each
 * element. ToDataTable copies each element into a row of a table whose columns come from
 * CollectionUtil.CreateTable<T>, filling the cells from T's properties by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
namespace SolraDex.Framework.Collections.Generic
{
    public static class ListExtension
    {

        /// <summary>
        /// 去重
        /// </summary>
        /// <param name="p_lstToProcess"></param>
        /// <returns></returns>
        static public List<T> Distinct<T>(this List<T> p_lstToProcess)
        {
            // List.Contains decides equality using T's Equals, and first-seen order is kept:
            // [3,1,3,2,1] gives [3,1,2].
            List<T> lstAfterProcess = new List<T>();
            foreach (T p_tToProcess in p_lstToProcess)
            {
                if (!lstAfterProcess.Contains(p_tToProcess))
                {
                    lstAfterProcess.Add(p_tToProcess);
                }
            }
            return lstAfterProcess;
        }

        #region 转换为DataTable
        public static DataTable ToDataTable<T>(this List<T> p_lstToConvert)
        {

            /*创建datatable*/
            DataTable D_Table = CollectionUtil.CreateTable<T>();

            Type entityType = typeof(T);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entityType);

            foreach (T entity in p_lstToConvert)
            {
                System.Data.DataRow row = D_Table.NewRow();
                foreach (PropertyDescriptor prop in properties)
                {
                    // Cells are addressed by property name, so the table must have a column for
                    // every property TypeDescriptor reports.
                    row[prop.Name] = prop.GetValue(entity);
                }

                D_Table.Rows.Add(row);
            }

            return D_Table;
        }
        #endregion
    }
}
