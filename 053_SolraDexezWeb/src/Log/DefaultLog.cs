/*
 * Implements IevLog with empty methods, so every logging call is silently ignored. LogManage
 * returns it when the reflected logger cannot be created.
 */
using System;
using System.Collections;


namespace SolraDex.ezWeb.Log
{
    class DefaultLog : IevLog
    {
        public void Log(System.Collections.Hashtable data)
        {
        }

        public void setCallType(System.Type calltype)
        {
        }

        public void Error(string ErrorInfo)
        {
        }

        public void Security(string url, SecurityType type)
        {
        }

        public void DataModify(string dataNew, string dataOld, string optable, DataOpType dataoptype, string objectkey)
        {
        }

        public void DataModify(DataEntity objlog)
        {
        }
    }
}
