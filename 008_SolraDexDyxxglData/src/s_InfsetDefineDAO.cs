/*
 * Reads information-set definitions from s_InfsetDefine in two ways. Short-lived NHibernate
 * sessions return s_InfsetDefine entities, while DataSource raw SQL returns DataRows. The UR
 * variants inner-join a subquery supplied by the caller, so only sets that subquery admits come
 * back. Each NHibernate method opens a session into the shared session field and closes it before
 * returning.
 */
using System;
using System.Collections;
using NHibernate;
using System.Data;

namespace SolraDex.Dyxxgl.Data
{
    public class s_InfsetDefineDAO
    {
        ISessionFactory factory;
        ISession session;

        public s_InfsetDefineDAO()
        {
            factory = DataSource.GetSessionFactory();
        }

        /// <summary>转义查询字符串值中的单引号
        /// </summary>
        private static string QueryValue(string value)
        {
            // Doubles single quotes so a value can sit inside a '...' literal; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>获取 s_InfsetDefine 的IList列表      
        /// </summary>    
        /// <returns>IList列表</returns> 
        public IList Gets_InfsetDefine()
        {
            // The session lives for this one Find only.
            session = factory.OpenSession();
            IList li = session.Find("from s_InfsetDefine");
            session.Close();
            return li;
        }

        public IList Gets_InfsetDefinUR(string urSql)
        {
            // urSql must return a tblcod column, and only sets it lists are returned.
            string strSql = "select * from s_InfsetDefine inner join ("+urSql+") ur on ur.tblcod = s_InfsetDefine.tblcod ";
            IList li = new ArrayList();
            DataTable dt = DataSource.ExecuteQuery(strSql);
            foreach (DataRow dr in dt.Rows)
            {
                li.Add(dr);
            }

            return li;
        }

        public IList Gets_InfsetDefinUR(string urSql, string systemID)
        {
            // Keeps sets that have at least one field flagged IsBatchEdit for systemID and
            // admitted by urSql's sfdid column. distinct yields one row per set.
            string strSql = "select * from s_InfsetDefine inner join (select distinct s_fieldsdefine.tblcod from s_fieldsdefine inner join S_FieldDefine_SysID sfs on sfs.S_FieldDefineID = s_fieldsdefine.id and sfs.IsBatchEdit=1 and systemid ='"+QueryValue(systemID)+"' inner join ("+urSql+") ur on ur.sfdid =s_fieldsdefine.id ) ur on ur.tblcod =s_InfsetDefine.tblcod ";
            IList li = new ArrayList();
            DataTable dt = DataSource.ExecuteQuery(strSql);
            foreach (DataRow dr in dt.Rows)
            {
                li.Add(dr);
            }

            return li;
        }
        
        public IList GetByGrpID(string grpCode) 
        {
            session = factory.OpenSession();
            IList li = session.Find("from s_InfsetDefine d where d.GrpCod = '" + QueryValue(grpCode) + "'");
            session.Close();
            return li;
        }

        public IList Get_NoSingleRecord()
        {
            session = factory.OpenSession();
            // IsSingleRecord '0' selects multi-record sets.
            IList li = session.Find("from s_InfsetDefine d where d.IsSingleRecord = '0'");
            session.Close();
            return li;
        }

        public IList Get_NoSingleRecordUR(string urSql)
        {
            string strSql = "select * from s_InfsetDefine d inner join (" + urSql + ") ur on ur.tblcod = d.tblcod where d.IsSingleRecord = '0'";
            IList li = new ArrayList();
            DataTable dt = DataSource.ExecuteQuery(strSql);
            foreach (DataRow dr in dt.Rows)
            {
                li.Add(dr);
            }

            return li;
        }

        public IList Get_NoSingleRecordUR(string urSql, string systemID)
        {
            // Same as the batch-edit filter in Gets_InfsetDefinUR, but uses IsBatchAdd and keeps
            // only multi-record sets.
            string strSql = "select * from s_InfsetDefine d inner join (select distinct s_fieldsdefine.tblcod from s_fieldsdefine inner join S_FieldDefine_SysID sfs on sfs.S_FieldDefineID = s_fieldsdefine.id and sfs.IsBatchAdd=1 and systemid ='" + QueryValue(systemID) + "' inner join (" + urSql + ") ur on ur.sfdid =s_fieldsdefine.id ) ur on ur.tblcod =d.tblcod where d.IsSingleRecord = '0'";
            IList li = new ArrayList();
            DataTable dt = DataSource.ExecuteQuery(strSql);
            foreach (DataRow dr in dt.Rows)
            {
                li.Add(dr);
            }

            return li;
        }

    


        /// <summary>获取 s_infsetDefine 表格
        /// </summary>
        /// <returns>DataTable 结果集</returns>
        public DataTable Gets_InfsetDefineTable()
        {
            return DataSource.ExecuteQuery("SELECT * FROM s_InfsetDefine");
        }

        public IList Gets_InfsetDefineSort(string orderby)
        {
            // orderby may hold only word characters, spaces, commas and dots, or ArgumentException
            // is thrown. "order by TblCod" passes, while anything with a quote or parenthesis
            // fails; null counts as empty.
            if (!System.Text.RegularExpressions.Regex.IsMatch(orderby ?? "", @"^[\w\s,.]*$")) throw new ArgumentException("orderby");
            session = factory.OpenSession();
            IList li;
            // An empty orderby runs the query with no ordering.
            if ((orderby??"") != "")
                 li = session.Find("from s_InfsetDefine " + orderby);
            else
                 li = session.Find("from s_InfsetDefine");
            session.Close();
            return li;
        }

        /// <summary>判断信息集是单记录还是多记录
        /// </summary>
        /// <param name="strTblcod">信息集编码</param>
        /// <returns>true单记录,false多记录</returns>
        public Boolean IsSingleRecord(string strTblcod)
        {
            // Returns false both for an unknown set code and for a multi-record set.
            Boolean ret = false;
            s_InfsetDefine sind = new s_InfsetDefine();
            sind = this.Gets_InfsetDefine(strTblcod);
            if (sind != null)
            {
                if (sind.IsSingleRecord == true)
                {
                    ret = true;
                }
            }
            return ret;

        }
        /// <summary>获取 指定 s_InfsetDefine
        /// </summary>
        /// <param name="strTblcod">信息集编码</param>
        /// <returns>infsetDefine实体对象</returns>
        public s_InfsetDefine Gets_InfsetDefine(string strTblcod)
        {

            session = factory.OpenSession();
            IList li = session.Find("from s_InfsetDefine d where d.TblCod = '" + QueryValue(strTblcod) + "'");
            session.Close();

            // Only the first match is returned, or null when no set has this code.
            if (li.Count > 0)
            {
                return (s_InfsetDefine)li[0];
            }
            else
            {
                return null;
            }

        }
    }
}
